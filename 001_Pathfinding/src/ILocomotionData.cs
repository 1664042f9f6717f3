/*
 * Movement settings and path-following state for a moving agent. ILocomotionData gathers the
 * rigidbody, speed limits, distance and angle tolerances, obstacle sensing settings, pathfinding
 * tags, floor and ground info, a writable result and a predicate over colliders. IFollowPathState
 * reports whether a path was computed, the current waypoint, the points, a lazily computed total
 * length, and whether the end or the exact destination is reached. The delegate maps a path and
 * the current position to next target points.
 */
using UnityEngine;
using System;
using Pathfinding;
public delegate Vector3[] GetNextTargetDelegate(Path p, Vector3 currentPosition);
public interface ILocomotionData
{
    Rigidbody Body { get; }
    float MaxAngularSpeed { get; }
    float MaxSpeed { get; }
    float SlowdownDistance { get; }
    float TargetDistanceError { get; }
    float WaypointDistanceError { get; }
    float AngleError { get; }
    bool IsSensing { get; }
    float SensingRadius { get; }
    float SensingInterval { get; }
    LayerMask SensingLayers { get; }
    bool CanMove { get; }
    uint PathfindingTags { get; }
    Vector3 FloorNormal { get; }
    bool IsOnGround { get; }
    LocomotionResult LocomotionResult { get; set; }
    Func<Collider, bool> SeparateFromBodyPredicate { get; }
}
public interface IFollowPathState
{
    bool PathCalculated { get; }
    int CurrentWaypointIndex { get; }
    Vector3[] VectorPath { get; }
    bool IsLastPointAvailable();
    Vector3 LastPoint();
    LazyValue<float> TotalPathLength { get; }

    bool EndOfPathReached { get; }
    bool IsExactDestinationReachable { get; }
}
