/*
 * Each frame, broadcasts a CancelAction message when the configured key (Escape by default) is
 * pressed, released, or both, depending on the two flags. With both flags off, nothing is ever
 * sent.
 */
using UnityEngine;


public class OnKeyBrodcastCancelActionComponent : MonoBehaviour
{
    public bool onKeyUp = false;
    public KeyCode key = KeyCode.Escape;
    public bool onKeyDown = true;
    
	
    void Update ()
	{
        bool isBroadcast = false;
        
        if (onKeyDown)
        {
            isBroadcast |= Input.GetKeyDown(key);
        }
        
        if (onKeyUp)
        {
            isBroadcast |= Input.GetKeyUp(key);
        }
        
        if(isBroadcast)
        {
            Messenger.Broadcast<CancelActionMessage>(MessangerMessage.CancelAction, new CancelActionMessage());
        }
	}
}
