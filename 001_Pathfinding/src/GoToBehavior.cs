/*
 * Moves the agent toward an IVector3 destination through a Navigator that is created on the first
 * update. The behavior completes once the horizontal distance to the destination is within
 * SuccessfulDistanceFromTarget. It fails when the destination becomes unavailable or the Navigator
 * reports failure. OnEnd stops the Navigator.
 */
using System;
using UnityEngine;

public class GoToBehavior : Behavior
{
    public GoToBehavior(IAgentAI agentAI, IVector3 destination, bool interruptable, bool interruptableByPlayer)
        : base(agentAI, interruptable, interruptableByPlayer)
    {
        // This value is passed to Navigator.Update on every update, and callers can raise it.
        this.LastPointToTargetValidDistance = 0f;

        this.Destination = destination;

        this.MovementAI = agentAI as IMovementAI;

        if (this.MovementAI == null)
            throw new GameException("'agentAI' is not of type IMovementAI");

        if (destination == null)
            throw new ArgumentNullException("destination");
        
        this.MovementType = global::MovementType.Walking;
    }

    private IMovementAI MovementAI { get; set; }

    private IVector3 Destination { get; set; }

    private IFollowPathState FollowPathState { get; set; }

    private Navigator Navigator { get; set; }

    /// <summary>
    /// Setting this also caches its square, so OnUpdate compares squared lengths without a square
    /// root. For example, 0.2 stores 0.04. If it is never set, both values are 0 and arrival needs
    /// an exact horizontal match.
    /// </summary>
    public float SuccessfulDistanceFromTarget
    {
        get { return successfulDistanceFromTarget; }
        set
        {
            if (this.successfulDistanceFromTarget == value)
                return;

            this.successfulDistanceFromTarget = value;
            this.sqrSuccessfulDistanceFromTarget = value * value;
        }
    }

    public float LastPointToTargetValidDistance { get; set; }

    public MovementType MovementType { get; set; }

    protected override void OnEnd()
    {
        if(this.Navigator!=null)
            this.Navigator.IsStopped.Value = true;

        base.OnEnd();
    }

    protected override BehaviorResult OnUpdate(float dTime)
    {
        // Checked before the Navigator is created, so an unavailable destination on the first
        // update fails without starting any movement.
        if (!this.Destination.IsAvailable)
            return BehaviorResult.failed;

        // Copied every update, so changing MovementType takes effect while the agent is moving.
        this.MovementAI.MovementType = this.MovementType;

        if (this.Navigator == null)
            this.Navigator = new Navigator(this.AgentAI, this.Destination);

        if (!this.Navigator.Update(dTime, this.LastPointToTargetValidDistance))
            return BehaviorResult.failed;

        // Only x and z count. An offset of (0.1, 5, 0.1) gives 0.02, which is within a 0.2
        // threshold (0.04) despite the height gap.
        if (Vector3.Scale(this.AgentAI.Character.Position - this.Destination.Vector3, new Vector3(1, 0, 1)).sqrMagnitude <= this.sqrSuccessfulDistanceFromTarget)
            return BehaviorResult.completed;

        return BehaviorResult.running;
    }

    /// <summary>
    /// Reports infinity and false until the first OnUpdate has created the Navigator, and after
    /// that asks the Navigator.
    /// </summary>
    public bool CalculatePathDistanceToTarget(out float distance)
    {
        if (this.Navigator == null)
        {
            distance = float.PositiveInfinity;
            return false;
        }

        return this.Navigator.CalculatePathDistanceToTarget(out distance);
    }

    private float successfulDistanceFromTarget;
    private float sqrSuccessfulDistanceFromTarget;
}
