/*
 * Returns the top center of the bounds that ObjectUtils computes for the stored transform. If no
 * bounds are reported, it returns the transform's own position, and it is always read-only.
 */
using UnityEngine;

public class Vector3OnTopGameObject : BaseVector3
{
    public Vector3OnTopGameObject( Transform gameObject )
    {
        this.gameObject = gameObject;
    }

    protected override Vector3 OnGetVector3()
    {
        Bounds bounds;
        bool areBoundsCalculated = ObjectUtils.CalculateBounds( gameObject, out bounds );
        if ( !areBoundsCalculated ) {
            return gameObject.transform.position;
        }

        // Scaling the extents by up keeps only the y extent, so center (1, 2, 3) with extents
        // (0.5, 1, 0.5) gives (1, 3, 3).
        return bounds.center + Vector3.Scale( bounds.extents, Vector3.up );
    }

    protected override bool OnIsAvailable()
    {
        return gameObject != null;
    }

    protected override bool OnIsReadOnly()
    {
        return true;
    }

    protected override void OnSetVector3( Vector3 val )
    {
        throw new GameException( "Should not be here. Vector3OnTopBounds is read only! " );
    }

    protected Transform gameObject;
}
