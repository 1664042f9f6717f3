/*
 * Holds a group member in its formation slot and keeps watch there. Each update advances the
 * current inner behavior and refreshes the slot from the leader's position at most every 0.3
 * seconds. Outside 0.2 horizontal units it moves toward the slot with an AttackMoveBehavior or a
 * GoToBehavior, depending on IsGoToAnAttackMove; within that radius it runs a SentryBehavior. The
 * GoToTarget wrapper is shared with the moving behavior and updated in place, so the current move
 * follows slot changes. Without a group the behavior fails; otherwise it keeps running until
 * ended.
 */
using System;
using UnityEngine;

public class GroupMemberSentryBehavior : Behavior
{
    private const float TIME_TO_CHECK_POSITION = 0.3f;

    /// <summary>
    /// Starts at 0, so the first update recomputes the slot immediately.
    /// </summary>
    private float timeToCheckPosition;

    public GroupMemberSentryBehavior(IAgentAI agentAI, bool isGoToAnAttackMove, bool interruptable, bool interruptableByPlayer) : base(agentAI, interruptable, interruptableByPlayer)
    {
        this.MovementAI = agentAI as IMovementAI;
        this.StatusAI = agentAI as IStatusAI;

        if (this.MovementAI == null)
            throw new GameException("'agentAI' is not of type IMovementAI");

        if (this.StatusAI == null)
            throw new ArgumentNullException("'agentAI' is not of type IStatusAI");

        // Created once and mutated in place, so every movement behavior created below reads the
        // latest slot through it.
        this.GoToTarget = new Vector3Wrapper(Vector3.zero);

        this.IsGoToAnAttackMove = isGoToAnAttackMove;
    }
    
    private IMovementAI MovementAI { get; set; }

    private IStatusAI StatusAI { get; set; }

    private SentryBehavior SentryBehavior { get; set; }

    private IBehavior GoToPlaceInFormationBehavior { get; set; }

    private Vector3Wrapper GoToTarget { get; set; }

    public bool IsGoToAnAttackMove { get; protected set; }    
    
    protected override BehaviorResult OnUpdate(float dTime)
    {
        CharactersGroup charactersGroup = this.AgentAI.Character.Group.CharactersGroup;
        if (charactersGroup == null)
            return BehaviorResult.failed;

        // Inner behaviors run before the slot check, and a finished one is dropped so the check
        // below can start a fresh one.
        if (this.GoToPlaceInFormationBehavior != null)
        {
            BehaviorResult goToPlaceInFormationBehaviorResult = this.GoToPlaceInFormationBehavior.Update(dTime);
            if (goToPlaceInFormationBehaviorResult != BehaviorResult.running)
            {
                this.GoToPlaceInFormationBehavior.End();
                this.GoToPlaceInFormationBehavior = null;                
            }
        }

        if (this.SentryBehavior != null)
        {
            BehaviorResult charmedBehaviorResult = this.SentryBehavior.Update(dTime);
            if (charmedBehaviorResult != BehaviorResult.running)
            {
                this.SentryBehavior.End();
                this.SentryBehavior = null;
            }
        }

        // Between refreshes the cached target is reused. An unavailable target yields Vector3.zero
        // for the distance test.
        Vector3 myPositionInFormationOnWalkableCell = this.GoToTarget.IsAvailable ? this.GoToTarget.Vector3 : Vector3.zero;

        this.timeToCheckPosition -= dTime;
        if (this.timeToCheckPosition <= 0)
        {
            // Adding instead of resetting keeps the 0.3 s rhythm. A timer at -0.05 after a long
            // frame becomes 0.25, so the next check comes a little sooner.
            this.timeToCheckPosition += TIME_TO_CHECK_POSITION;

            Vector3 leaderPosition = charactersGroup.Leader.Position;

            // The bool result sets availability. When it is false, the out value is still used for
            // this update's distance test, while GoToTarget keeps its previous position.
            bool hasCharacterAPositionInFormation = charactersGroup.CalculatePositionInFormationWorld(leaderPosition, this.AgentAI.Character, out myPositionInFormationOnWalkableCell);
            this.GoToTarget.IsAvailable = hasCharacterAPositionInFormation;
            
            if (this.GoToTarget.IsAvailable)
                this.GoToTarget.Vector3 = myPositionInFormationOnWalkableCell;
        }

        const float goToTargetValidDistance = 0.2f;
        const float goToTargetValidDistanceSqrt = goToTargetValidDistance * goToTargetValidDistance;
        
        Vector3 posDifference = this.AgentAI.Character.Position - myPositionInFormationOnWalkableCell;
        posDifference.y = 0;
        // Leaving the 0.2 radius ends the sentry and starts one movement behavior. It is not
        // recreated while one exists, because the shared target already carries slot changes to
        // it.
        if (posDifference.sqrMagnitude > goToTargetValidDistanceSqrt)
        {
            if (this.SentryBehavior != null)
            {
                this.SentryBehavior.End();
                this.SentryBehavior = null;
            }

            if (this.GoToPlaceInFormationBehavior == null)
            {
                // Both movement choices arrive at the same 0.2 radius as the test above, so
                // arriving and switching to sentry line up.
                if (IsGoToAnAttackMove)
                {
                    AttackMoveBehavior attackMoveBehavior = new AttackMoveBehavior(this.AgentAI , this.GoToTarget, false, this.Interruptable, this.InterruptableByPlayer);
                    attackMoveBehavior.SuccessfulDistanceFromTarget = goToTargetValidDistance;
                    this.GoToPlaceInFormationBehavior = attackMoveBehavior;
                }
                else
                {
                    GoToBehavior goToBehavior = new GoToBehavior(this.AgentAI, this.GoToTarget, this.Interruptable, this.InterruptableByPlayer);
                    goToBehavior.SuccessfulDistanceFromTarget = goToTargetValidDistance;
                    this.GoToPlaceInFormationBehavior = goToBehavior;
                }
            }
        }
        else
        {
            if (this.GoToPlaceInFormationBehavior != null)
            {
                this.GoToPlaceInFormationBehavior.End();
                this.GoToPlaceInFormationBehavior = null;
            }

            if (SentryBehavior == null)
            {
                this.SentryBehavior = new SentryBehavior(this.AgentAI, this.Interruptable, this.InterruptableByPlayer);

                // Non-leaders face along the normalized result of MathUtils.MoveCoords applied to
                // the vector from the leader to the agent. The leader keeps the SentryBehavior's
                // own facing.
                if (charactersGroup.Leader != this.AgentAI.Character)
                {
                    this.SentryBehavior.FacingDirection = new Vector3Wrapper(MathUtils.MoveCoords(Vector3.zero, this.AgentAI.Character.Position - charactersGroup.Leader.Position,
                                                                                             true, false, true).normalized);
                }
                    
            }
        }

        return BehaviorResult.running;
    }

    protected override void OnEnd()
    {
        // Ends whichever inner behavior exists, so neither keeps acting after this one ends.
        if (this.SentryBehavior != null)
        {
            this.SentryBehavior.End();
            this.SentryBehavior = null;
        }

        if (this.GoToPlaceInFormationBehavior != null)
        {
            this.GoToPlaceInFormationBehavior.End();
            this.GoToPlaceInFormationBehavior = null;
        }
    }
}
