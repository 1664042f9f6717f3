/*
 * Curve sampled by parameter k for a point or a tangent.
 */
using UnityEngine;
public interface IInterpolatedVector3
{
    Vector3 GetVector3(float k);
    Vector3 GetTangent(float k);
}
