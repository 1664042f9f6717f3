/*
 * Shows the controls help window over a paused game. Enter throws a GameException when no
 * InGameMenuControlsInfoWindowDataProviderComponent is in the scene. Exit closes the window and
 * resumes the game, balancing the pause made in Enter.
 */
using System;
using UnityEngine;

public class ControlsInformationUserControlState : IUserControlState
{
    public ControlsInformationUserControlState()
    {
    }

    public void Enter()
    {
        Messenger.Broadcast(MessangerMessage.SetHUDState, new SetStateMessage<HUDState>(HUDState.Normal));

        GameRoot.Instance.CursorsManager.SetCursor(GameCursor.Normal);
        GameRoot.Instance.PauseGame();

        InGameMenuControlsInfoWindowDataProviderComponent controlsDataProvider =
            UnityEngine.Object.FindObjectOfType<InGameMenuControlsInfoWindowDataProviderComponent>();

        if (controlsDataProvider == null)
            throw new GameException("Could not find object with component of type: " +
                typeof(InGameMenuControlsInfoWindowDataProviderComponent).Name);

        GameRoot.Instance.InfoWindowManager.Show(
            controlsDataProvider.GetControsInfoWindowData(), ControlsInfoWindow_Closed);
    }

    public void Exit()
    {
        GameRoot.Instance.InfoWindowManager.Close();
        GameRoot.Instance.ResumeGame();
    }

    private void ControlsInfoWindow_Closed()
    {
        // Closing the window opens a new in-game menu state, so the player returns to the menu
        // instead of to play.
        GameRoot.Instance.UserControlState = new InGameMenuUserControlState();
    }
}
