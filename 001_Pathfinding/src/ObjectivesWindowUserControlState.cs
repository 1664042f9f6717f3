using UnityEngine;

/// <summary>
/// Objectives window user control state.
/// </summary>
public class ObjectivesWindowUserControlState : IUserControlState {

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="ObjectivesWindowUserControlState"/> class.
    /// </summary>
    public ObjectivesWindowUserControlState() {
        
    }

    #region IUserControlState implementation

    /// <summary>
    /// The game is paused here and resumed in Exit, so the window must leave this state to unpause.
    /// </summary>
    public void Enter() {
        Messenger.Broadcast(MessangerMessage.SetHUDState, new SetStateMessage<HUDState>(HUDState.Paused));
        GameRoot.Instance.CursorsManager.SetCursor(GameCursor.Normal);
        GameRoot.Instance.PauseGame();

        InfoWindowPageData pageDataA;
        // A missing victory condition shows an empty page instead of failing.
        if(GameRoot.Instance.VictoryConditionsManager.VictoryCondition.Value != null){
            pageDataA = new InfoWindowPageData(GameRoot.Instance.VictoryConditionsManager.VictoryCondition.Value.Text.Value, null);
        } else {
            pageDataA = new InfoWindowPageData(string.Empty, null);
        }

        var data = new InfoWindowData(new InfoWindowPageData[] { pageDataA });

        GameRoot.Instance.ObjectivesWindowManager.Show(data, InfoWindowClosed);
    }

    public void Exit() {
        GameRoot.Instance.ResumeGame();
    }

    /// <summary>
    /// Message sent when info window is closed.
    /// </summary>
    private void InfoWindowClosed() {
        // Closing the window clears the control state, which runs Exit and resumes the game.
        GameRoot.Instance.UserControlState = null;
    }

    #endregion
}
