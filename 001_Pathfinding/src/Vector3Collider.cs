/*
 * Reports the center of a collider's world-space bounding box. It is always read-only and is
 * available while the collider reference is non-null, which Unity also treats as false after
 * destruction.
 */
using UnityEngine;

public class Vector3Collider : BaseVector3
{
    public Vector3Collider( Collider collider )
    {
        this.collider = collider;
    }

    protected override bool OnIsAvailable()
    {
        return collider != null;
    }

    protected override Vector3 OnGetVector3()
    {
        return collider.bounds.center;
    }

    protected override bool OnIsReadOnly()
    {
        return true;
    }

    protected override void OnSetVector3( Vector3 val )
    {
        throw new System.NotImplementedException();
    }

    protected Collider collider;
}
