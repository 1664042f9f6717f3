/*
 * Contract for steering a character: path-following goals, direct movement targets, turning toward
 * points, and a semaphore that suspends locomotion.
 */
using UnityEngine;

public interface IMovementAI
{
    ILocomotionData LocomotionData { get; }
    float Thickness { get; }
    uint PathfindingTags { get; }

    MovementType MovementType { get; set; }
    Semaphore LocomotionSuspended { get; }

    void StopMovement();
    /// <summary>
    /// Returns a follow-path state for the trip to the target.
    /// </summary>
    IFollowPathState Goto(IVector3 target);
    void SetMovementTarget(IVector3 target, bool slowdownOnApproach);
    Vector3PointOnLine RotateToTarget(IVector3 target);
}
