/*
 * Destroys collectibles that enter the watched trigger. The collectible object is located with
 * ObjectUtils.FindComponentUp from the entering collider's transform.
 */
using UnityEngine;

public class OnTouchDestroyCollectibleComponent : MonoBehaviour {

	public TriggerEventsComponent triggerEvents;
    public CollectibleType[] collectibleTypes;
    public bool destroyAllTypes;

	void Awake() {
		if (triggerEvents == null) {
			throw new System.NullReferenceException("triggerEvents");
		}
		triggerEvents.TriggerEnter += TriggerEvents_TriggerEnter;
	}

    void TriggerEvents_TriggerEnter(object sender, TriggerEnterEventArgs e) {
        CollectibleObjectComponent c = ObjectUtils.FindComponentUp<CollectibleObjectComponent>(e.Other.transform);
        if (c != null) {
            bool destroy = false;
            // destroyAllTypes skips the type check. Otherwise the collectible's type must be in
            // collectibleTypes, so an empty list destroys nothing.
            if (destroyAllTypes) {
                destroy = true;
	        }
	        else {
                destroy = collectibleTypes.Contains(c.collectibleType);
	        }
            
	        if (destroy) {
		        c.CollectibleObject.Destroy();	
	        }      		
        }
    }
}
