/*
 * When a GameEnded message arrives, sets the target, which defaults to this object, to setToState.
 * The listener is registered in Start.
 */
using UnityEngine;


public class SetActiveOnGameEndedComponent : MonoBehaviour
{
    public Transform target;
    public bool setToState = false;
    
    void Start()
    {
        if(target == null)
        {
            target = transform;
        }
        Messenger.AddListener<GameEndedMessage>(MessangerMessage.GameEnded, Messenger_GameEnded);
    }
    
    private void Messenger_GameEnded(GameEndedMessage message)
    {
        if(target != null)
        {
            target.gameObject.SetActive(setToState);
        }
    }
}
