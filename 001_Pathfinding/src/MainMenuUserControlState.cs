/// <summary>
/// Sets the normal cursor and hides the HUD while the main menu is shown, and Exit does nothing.
/// </summary>
public class MainMenuUserControlState : IUserControlState
{
    public MainMenuUserControlState()
    {
    }

    public void Enter()
    {
        GameRoot.Instance.CursorsManager.SetCursor(GameCursor.Normal);
        Messenger.Broadcast(MessangerMessage.SetHUDState,
            new SetStateMessage<HUDState>(HUDState.Hidden)); 
    }

    public void Exit()
    {
    }
}
