/*
 * Exposes a Transform's world or local position as a guarded vector, chosen by
 * TransformVectorSpace. Availability is a null test on Transform, which also treats a destroyed
 * Unity object as null, and both properties can be changed between calls.
 */
using UnityEngine;

public class Vector3Transform : BaseVector3
{
    /// <summary>
    /// Defaults to world-space position.
    /// </summary>
    public Vector3Transform( Transform transform ) : this( transform, global::TransformVectorSpace.global )
    {
    }

    public Vector3Transform( Transform transform, TransformVectorSpace vectorType )
    {
        TransformVectorSpace = vectorType;

        Transform = transform;
    }

    public Transform Transform { get; set; }

    public TransformVectorSpace TransformVectorSpace { get; set; }

    protected override Vector3 OnGetVector3()
    {
        switch ( TransformVectorSpace ) {
        case TransformVectorSpace.global:
            return Transform.position;
        case TransformVectorSpace.local:
            return Transform.localPosition;
        // Any space value other than global or local reads as zero and reports read-only, so the
        // setter below never runs with it.
        default:
            return Vector3.zero;
        }
    }

    protected override void OnSetVector3( Vector3 val )
    {
        switch ( TransformVectorSpace ) {
        case TransformVectorSpace.global:
            Transform.position = val;
            break;
        case TransformVectorSpace.local:
            Transform.localPosition = val;
            break;
        }
    }

    protected override bool OnIsAvailable()
    {
        return Transform != null;
    }

    protected override bool OnIsReadOnly()
    {
        switch ( TransformVectorSpace ) {
        case TransformVectorSpace.global:
            return false;
        case TransformVectorSpace.local:
            return false;
        default:
            return true;
        }
    }
}
