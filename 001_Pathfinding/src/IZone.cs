/*
 * Area that tests whether a point is inside it and yields random points.
 */
using UnityEngine;

public interface IZone
{
    bool IsInside(Vector3 point);
    Vector3 GetRandomPoint();
}
