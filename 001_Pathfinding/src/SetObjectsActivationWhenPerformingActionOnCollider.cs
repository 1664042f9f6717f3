/*
 * Switches two sets of objects whenever the observed collider listener raises ActionPerformed. The
 * handler wired in Awake activates one set and then deactivates the other, so an object listed in
 * both ends up inactive.
 */
using UnityEngine;

public class SetObjectsActivationWhenPerformingActionOnCollider : MonoBehaviour
{
    public PerformActionOnColliderListenerComponent observedCollider;
    public GameObjectsActivation objectsToActivate;
    public GameObjectsActivation objectsToDeactivate;

    void Awake()
    {
        if (observedCollider == null)
        {
            throw new System.NullReferenceException("observedCollider");
        }
        observedCollider.ActionPerformed += ObservedCollider_ActionPerformed;
    }

    private void ObservedCollider_ActionPerformed(object sender, PerformActionOnColliderListenerComponent.PerformActionOnColliderListenerEventArgs args)
    {
        objectsToActivate.Activate();
        objectsToDeactivate.Deactivate();
    }
}
