/*
 * Exposes a Transform's world or local rotation as a guarded quaternion, with the space value
 * choosing which Unity property is read and written. Availability is a null test on Transform,
 * which also treats a destroyed Unity object as null.
 */
using UnityEngine;

public class QuaternionTransform : BaseQuaternion
{
    /// <summary>
    /// Defaults to world-space rotation.
    /// </summary>
    public QuaternionTransform( Transform transform ) : this( transform, global::TransformQuaternionSpace.global )
    {
    }

    public QuaternionTransform( Transform transform, TransformQuaternionSpace quaternionType )
    {
        TransformQuaternionSpace = quaternionType;

        Transform = transform;
    }

    public Transform Transform { get; set; }

    public TransformQuaternionSpace TransformQuaternionSpace { get; set; }

    protected override Quaternion OnGetQuaternion()
    {
        switch ( TransformQuaternionSpace ) {
        case TransformQuaternionSpace.global:
            return Transform.rotation;
        case TransformQuaternionSpace.local:
            return Transform.localRotation;
        // For any space value other than global or local, reads give identity and the source
        // reports itself read-only, so the setter below never runs with such a value.
        default:
            return Quaternion.identity;
        }
    }

    protected override void OnSetQuaternion( Quaternion val )
    {
        switch ( TransformQuaternionSpace ) {
        case TransformQuaternionSpace.global:
            Transform.rotation = val;
            break;
        case TransformQuaternionSpace.local:
            Transform.localRotation = val;
            break;
        }
    }

    protected override bool OnIsAvailable()
    {
        return Transform != null;
    }

    protected override bool OnIsReadOnly()
    {
        switch ( TransformQuaternionSpace ) {
        case TransformQuaternionSpace.global:
            return false;
        case TransformQuaternionSpace.local:
            return false;
        default:
            return true;
        }
    }
}
