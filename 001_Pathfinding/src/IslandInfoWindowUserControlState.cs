/// <summary>
/// Pauses the game and shows the island info window with data from IslandInfoManager, setting the
/// HUD to paused and the cursor to normal. Closing the window clears GameRoot's control state, and
/// Exit only resumes the game.
/// </summary>
public class IslandInfoWindowUserControlState : IUserControlState
{
    public IslandInfoWindowUserControlState()
    {
    }

    public void Enter()
    {
        Messenger.Broadcast(MessangerMessage.SetHUDState, 
        new SetStateMessage<HUDState>(HUDState.Paused));

        GameRoot.Instance.CursorsManager.SetCursor(GameCursor.Normal);
        GameRoot.Instance.PauseGame();

        IIslandInfoWindowData src =  GameRoot.Instance.IslandInfoManager.GetIslandInfoWindowData();
        
        GameRoot.Instance.IslandWindowManager.Show(src, InfoWindowClosed);
    }

    public void Exit()
    {
        GameRoot.Instance.ResumeGame();
    }

    private void InfoWindowClosed()
    {
        GameRoot.Instance.UserControlState = null;
    }
}
