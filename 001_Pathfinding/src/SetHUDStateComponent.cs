/*
 * At Start, broadcasts a request to switch the HUD to the configured state.
 */
using UnityEngine;

public class SetHUDStateComponent : MonoBehaviour
{
    public HUDState hudState;

    private void Start()
    {
        Messenger.Broadcast(MessangerMessage.SetHUDState, new SetStateMessage<HUDState>(hudState));
    }
}
