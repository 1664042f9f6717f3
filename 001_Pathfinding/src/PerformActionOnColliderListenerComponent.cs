/*
 * On each PerformAction message, casts a ray from the main camera through the mouse position
 * against the selecting layers. It raises ActionPerformed only when the nearest hit is this
 * object's own collider. The message is passed on in the event arguments. The listener is
 * registered in Start and removed in OnDestroy.
 */
using System;
using UnityEngine;


public class PerformActionOnColliderListenerComponent : MonoBehaviour
{
    public event EventHandler<PerformActionOnColliderListenerEventArgs> ActionPerformed;
    
	void Start ()
    {
        Messenger.AddListener<PerformActionMessage>(MessangerMessage.PerformAction, Messanger_PerformAction);
    }
    
    void Messanger_PerformAction(PerformActionMessage message)
    {
        Camera camera = GameRoot.Instance.CameraManager.MainCamera.Value;
        // Without a main camera no ray can be built, so the message is ignored.
        if(camera == null)
        {
            return;
        }
        
        int layerMask = GameRoot.Instance.Config.SelectingLayerMask;
        
        Vector3 pointerPosition = Input.mousePosition;
        Ray sceneRay = camera.ScreenPointToRay(pointerPosition);
        RaycastHit hitInfo;
        // The ray has unlimited length, but only the nearest hit within the mask counts, so an
        // object in front blocks this one.
        bool isHit = Physics.Raycast(sceneRay, out hitInfo, float.PositiveInfinity, layerMask);
        
        if(isHit && hitInfo.collider == collider)
        {
            if(ActionPerformed != null)
            {
                ActionPerformed(this, new PerformActionOnColliderListenerEventArgs(message));
            }
        }
    }
    
    void OnDestroy()
    {
        Messenger.RemoveListener<PerformActionMessage>(MessangerMessage.PerformAction, Messanger_PerformAction);
    }
    
    public class PerformActionOnColliderListenerEventArgs : EventArgs
    {
        public PerformActionOnColliderListenerEventArgs(PerformActionMessage message)
        {
            Message = message;
        }
        
        public PerformActionMessage Message
        {
            get;
            protected set;
        }
    }
}
