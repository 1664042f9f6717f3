/*
 * Pauses the game behind the in-game menu and wires its Resume, Restart, Exit and Controls
 * buttons, taken from GUIModelsManager, to handlers. Enter and Exit must run in pairs: Exit
 * removes the four handlers from the binding instances stored in Enter and resumes the game.
 */
using UnityEngine;

public class InGameMenuUserControlState : IUserControlState
{
	public InGameMenuUserControlState()
	{
	}

    /// <summary>
    /// The binding instances are kept so that Exit unsubscribes from the same objects Enter
    /// subscribed to.
    /// </summary>
    private IActionBinding actionResume;
    private IActionBinding actionRestart;
    private IActionBinding actionExit;
    private IActionBinding actionControls;

    private bool AllowCancelation { get; set; }

    public void Enter() 
    {
        Messenger.AddListener<CancelActionMessage>(MessangerMessage.CancelAction,
            CancelAction);

        Messenger.Broadcast(MessangerMessage.SetHUDState, new SetStateMessage<HUDState>(HUDState.InGameMenu)); 
        GameRoot.Instance.CursorsManager.SetCursor(GameCursor.Normal);

        GameRoot.Instance.PauseGame();

        var resumeButtonModel = GameRoot.Instance.GUIModelsManager.GetModel(GameGUIModels.InGameMenuResumeButton);
        actionResume = resumeButtonModel.GetBinding<IActionBinding>();

        var restartButtonModel = GameRoot.Instance.GUIModelsManager.GetModel(GameGUIModels.InGameMenuRestartButton);
        actionRestart = restartButtonModel.GetBinding<IActionBinding>();

        var exitButtonModel = GameRoot.Instance.GUIModelsManager.GetModel(GameGUIModels.InGameMenuExitButton);
        actionExit = exitButtonModel.GetBinding<IActionBinding>();

        var controlsButtonModel =  GameRoot.Instance.GUIModelsManager.GetModel(GameGUIModels.InGameMenuControlsButton);
        actionControls = controlsButtonModel.GetBinding<IActionBinding>();

        actionResume.ActionTaken += ResumeButtonPressed;
        actionRestart.ActionTaken += RestartButtonPressed;
        actionExit.ActionTaken += ExitButtonPressed;
        actionControls.ActionTaken += ControlsButtonPressed;
         
    }

    public void Exit()
    {
        actionResume.ActionTaken -= ResumeButtonPressed;
        actionRestart.ActionTaken -= RestartButtonPressed;
        actionExit.ActionTaken -= ExitButtonPressed;
        actionControls.ActionTaken -= ControlsButtonPressed;

        Messenger.RemoveListener<CancelActionMessage>(MessangerMessage.CancelAction, CancelAction);

        GameRoot.Instance.ResumeGame();
    }

    /// <summary>
    /// Cancel leaves the menu only when no dialog box is visible. Cancelling while the restart or
    /// exit question is open therefore does not close the menu behind it.
    /// </summary>
    private void CancelAction(CancelActionMessage message)
    {
        //If none dialogbox is visible
        if (!GameRoot.Instance.DialogBoxManager.IsDialogBoxVisible)
            GameRoot.Instance.UserControlState = null;
    }

    private void ResumeButtonPressed(object sender, ActionBindingEventArgs args)
    {
        GameRoot.Instance.UserControlState = null;
    }

    /// <summary>
    /// Asks for confirmation. Only a Yes answer restarts the level, and any other button does
    /// nothing here.
    /// </summary>
    private void RestartButtonPressed(object sender, ActionBindingEventArgs args)
    {
        string text;

        GameRoot.Instance.TextManager.TryGetText(PredefinedText.RestartQuestion, out text);

        GameRoot.Instance.DialogBoxManager.Show(text, DialogBoxButtons.Yes | DialogBoxButtons.No,
            (DialogBoxButtons buttonClicked) =>
            {
                if (buttonClicked == DialogBoxButtons.Yes)
                {
                    GameRoot.Instance.RestartLevel();
                }
            });
    }

    /// <summary>
    /// Uses the same confirmation pattern and loads the main menu level on Yes.
    /// </summary>
    private void ExitButtonPressed(object sender, ActionBindingEventArgs args)
    {
        string text;

        GameRoot.Instance.TextManager.TryGetText(PredefinedText.ExitToMainMenuQuestion, out text);

        GameRoot.Instance.DialogBoxManager.Show(text, DialogBoxButtons.Yes | DialogBoxButtons.No,
            (DialogBoxButtons buttonClicked) =>
            {
                if (buttonClicked == DialogBoxButtons.Yes)
                {
                    LevelLoader.LoadMainMenuLevel();
                }
            });
    }

    /// <summary>
    /// Switches to the controls window state. Its close handler creates a new
    /// InGameMenuUserControlState, so the player comes back to this menu.
    /// </summary>
    private void ControlsButtonPressed(object sender, ActionBindingEventArgs args)
    {
        GameRoot.Instance.UserControlState = new ControlsInformationUserControlState();
    }
}
