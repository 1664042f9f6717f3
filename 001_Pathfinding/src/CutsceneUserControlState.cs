/*
 * Switches the HUD to its cinematic layout with the normal cursor for cutscenes, and Exit restores
 * nothing.
 */
using UnityEngine;

public class CutsceneUserControlState : IUserControlState
{
    public CutsceneUserControlState()
    {
    }

    public void Enter()
    {
        Messenger.Broadcast(MessangerMessage.SetHUDState, new SetStateMessage<HUDState>(HUDState.Cinematic));
        GameRoot.Instance.CursorsManager.SetCursor(GameCursor.Normal);
    }

    public void Exit()
    {
    }
}
