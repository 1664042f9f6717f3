/*
 * At Start, broadcasts a single message asking for the cover of the button named buttonName to be
 * set to coverState.
 */
using UnityEngine;

public class SetButtonCoverComponent : MonoBehaviour 
{
    public string buttonName;
    public bool coverState;

    private void Start()
    {
        SetButtonCoverStateMessage message = new SetButtonCoverStateMessage(buttonName, coverState);
        Messenger.Broadcast<SetButtonCoverStateMessage>(MessangerMessage.SetButtonCoverState, message);
    }
}
