/*
 * Adds an offset to a transform's position, either as a fixed world vector or rotated by the
 * transform's world rotation so it follows the object's orientation. It is always read-only,
 * whatever the space settings.
 */
using UnityEngine;

public class Vector3TransformWithShift : Vector3Transform
{
    /// <summary>
    /// Uses world space for both the position and the shift.
    /// </summary>
    public Vector3TransformWithShift( Transform transform, Vector3 shift ) : this( transform, global::TransformVectorSpace.global, shift, global::TransformVectorSpace.global )
    {
    }

    public Vector3TransformWithShift( Transform transform, TransformVectorSpace vectorType, Vector3 shift, TransformVectorSpace shiftType )
       : base( transform, vectorType )
    {
        Shift = shift;
        ShiftVectorSpace = shiftType;
    }

    public Vector3 Shift { get; set; }
    public TransformVectorSpace ShiftVectorSpace { get; set; }

    protected override bool OnIsReadOnly()
    {
        return true;
    }

    protected override Vector3 OnGetVector3()
    {
        Vector3 vector = base.OnGetVector3();
        switch ( ShiftVectorSpace ) {
        case TransformVectorSpace.global:
            return vector + Shift;
        case TransformVectorSpace.local:
            // Example: shift (0, 0, 1) on a transform yawed 90 degrees about y adds (1, 0, 0).
            return vector + Transform.rotation * Shift;
        default:
            throw new System.NotImplementedException();
        }
    }
}
