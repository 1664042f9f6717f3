/*
 * Keeps a group member at its formation slot near the leader. Each update first advances whichever
 * inner behavior exists, then recomputes the slot and clamps it along a straight walkable line
 * from the leader. It then switches between a GoToBehavior toward that point and an IdleBehavior,
 * depending on whether the agent is within 0.2 horizontal units. GoToTarget is updated in place,
 * so a running GoToBehavior follows the slot as the leader moves. Without a group the behavior
 * fails; otherwise it never finishes by itself.
 */
using System;
using UnityEngine;

public class GroupMemberIdleBehavior : Behavior
{
    public GroupMemberIdleBehavior(IAgentAI agentAI, bool interruptable, bool interruptableByPlayer) : base(agentAI, interruptable, interruptableByPlayer)
    {
        this.MovementAI = agentAI as IMovementAI;
        this.StatusAI = agentAI as IStatusAI;

        if (this.MovementAI == null)
            throw new GameException("'agentAI' is not of type IMovementAI");

        if (this.StatusAI== null)
            throw new ArgumentNullException("'agentAI' is not of type IStatusAI");

        // The wrapper is created once and changed in place every update. Each GoToBehavior created
        // here holds this same object as its destination.
        this.GoToTarget = new Vector3Wrapper(Vector3.zero);
    }

    private IMovementAI MovementAI { get; set; }

    private IStatusAI StatusAI { get; set; }

    private IdleBehavior IdleBehavior { get; set; }

    private GoToBehavior GoToBehavior { get; set; }

    private Vector3Wrapper GoToTarget { get; set; }

    protected override BehaviorResult OnUpdate(float dTime)
    {
        CharactersGroup charactersGroup = this.AgentAI.Character.Group.CharactersGroup;
        if (charactersGroup == null)
            return BehaviorResult.failed;

        // Inner behaviors run before the slot is recomputed, so they act on the previous update's
        // target. A finished one is dropped and may be recreated below in the same update.
        if (this.GoToBehavior != null)
        {
           BehaviorResult goToBehaviorResult = this.GoToBehavior.Update(dTime);
            if (goToBehaviorResult != BehaviorResult.running)
            {
                this.GoToBehavior.End();
                this.GoToBehavior = null;
            }
        }

        if (this.IdleBehavior != null)
        {
            BehaviorResult idleBehaviorResult = this.IdleBehavior.Update(dTime);
            if (idleBehaviorResult != BehaviorResult.running)
            {
                this.IdleBehavior.End();
                this.IdleBehavior = null;
            }
        }

        Vector3 myPositionInFormation;
        // The formation value is used as an offset from the leader's position in the line check
        // below.
        charactersGroup.GetPositionInFormation(this.AgentAI.Character, out myPositionInFormation);

        Vector3 leaderPosition = charactersGroup.Leader.Position;
        // The straight line from the leader to the slot is checked, and its last valid point on a
        // cell becomes the point to stand on.
        MovementUtils.StraightPathCheckResult straightPathCheckResult = MovementUtils.CheckStraightPathValidity(leaderPosition, leaderPosition + myPositionInFormation,
                                                                                                           this.MovementAI.PathfindingTags);

        Vector3 myPositionInFormationOnWalkableCell = straightPathCheckResult.LastValidPointOnCell;

        const float goToTargetValidDistance = 0.2f;
        const float goToTargetValidDistanceSqrt = goToTargetValidDistance * goToTargetValidDistance;

        // When the last cell is invalid the target is marked unavailable and keeps its old
        // position, and a GoToBehavior holding it fails on its next update.
        this.GoToTarget.IsAvailable = straightPathCheckResult.IsLastValidCellValid;

        if(this.GoToTarget.IsAvailable)
        {          
            this.GoToTarget.Vector3 = myPositionInFormationOnWalkableCell;
        }

        // The test uses the clamped point even when the target is unavailable. An offset of (0.15,
        // 1, 0.1) has a squared ground length of 0.0325, under 0.04, so the agent idles.
        Vector3 posDifference = this.AgentAI.Character.Position - myPositionInFormationOnWalkableCell;
        posDifference.y = 0;
        if (posDifference.sqrMagnitude > goToTargetValidDistanceSqrt)
        {
            if (this.IdleBehavior != null)
            {
                this.IdleBehavior.End();
                this.IdleBehavior = null;
            }

            if (this.GoToBehavior == null)
            {
                // Inner behaviors here are created not interruptable but interruptable by the
                // player, whatever this behavior's own flags are.
                this.GoToBehavior = new GoToBehavior(this.AgentAI, this.GoToTarget, false, true);
                this.GoToBehavior.SuccessfulDistanceFromTarget = goToTargetValidDistance;
            }
        }
        else
        {
            if (this.GoToBehavior != null)
            {
                this.GoToBehavior.End();
                this.GoToBehavior = null;
            }

            if (this.IdleBehavior == null)
                this.IdleBehavior = new IdleBehavior(this.AgentAI, false, true);
        }

        return BehaviorResult.running;
    }

    protected override void OnEnd()
    {
        // Ends whichever inner behavior exists, so neither keeps acting after this one ends.
        if (IdleBehavior != null)
        {
            this.IdleBehavior.End();
            this.IdleBehavior = null;
        }

        if (GoToBehavior != null)
        {
            this.GoToBehavior.End();
            this.GoToBehavior = null;
        }
    }
}
