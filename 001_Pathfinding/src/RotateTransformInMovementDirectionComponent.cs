/*
 * Turns the object to face the way it moved. FixedUpdate records the normalized step since the
 * previous physics tick, and Update applies it as a look rotation with world up.
 */
using UnityEngine;


public class RotateTransformInMovementDirectionComponent : MonoBehaviour
{
    private Vector3 CurrentDirection
    {
        get;
        set;
    }
    
    private Vector3 LastPosition
    {
        get;
        set;
    }
    
    private Transform Transform
    {
        get;
        set;
    }
    
    
    void Awake()
    {
        Transform = transform;
        CurrentDirection = Transform.forward;
    }
    
    void FixedUpdate()
    {
        Vector3 pos = Transform.position;
        CurrentDirection = (pos - LastPosition).normalized;
        LastPosition = pos;
    }
    
    void Update()
    {
        // A zero step, as when standing still, leaves the last rotation in place.
        if(CurrentDirection != Vector3.zero)
        {
            Transform.rotation = Quaternion.LookRotation(CurrentDirection, Vector3.up);
        }
    }
}
