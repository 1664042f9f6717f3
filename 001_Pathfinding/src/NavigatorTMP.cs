using System;
using UnityEngine;

/// <summary>
/// Moves an AI agent towards a target, walking straight when the way is clear
/// and falling back to path finding otherwise.
/// </summary>
public class NavigatorTMP
{
    /// <summary>
    /// The NavigatorTMP constructor.
    /// Warning: Only tested situations were distanceFromTargetToKeep is zero
    /// </summary>
    /// <param name="agent">The AI controlling agent to be moved.</param>
    /// <param name="target">The target position.</param>
    public NavigatorTMP(IAgentAI agent, IVector3 target)
        : this(agent, target, 0)
    {
    }

    /// <summary>
    /// The NavigatorTMP constructor.
    /// </summary>
    /// <param name="agent">The AI controlling agent to be moved.</param>
    /// <param name="target">The target position.</param>
    /// <param name="distanceFromTargetToKeep">
    /// The distance from the target position the agent will keep.
    /// Warning: Only 0 value has been tested.
    /// </param>
    public NavigatorTMP(IAgentAI agent, IVector3 target, float distanceFromTargetToKeep)
    {
        #region Error checking
        // Null agent or target fails here at construction rather than on the first Update.
        if (agent == null)
        {
            throw new NullReferenceException("agent");
        }

        if (target == null)
        {
            throw new NullReferenceException("target");
        }

        // The agent must also implement IMovementAI, since every movement order goes through that
        // interface.
        this.MovementAI = agent as IMovementAI;

        if (this.MovementAI == null)
        {
            throw new GameException("agent is not of type IMovementAI");
        }
        #endregion

        this.AgentAI = agent;
        this.Target = target;

        // IsStopped starts false, so a new navigator moves on its first Update.
        this.IsStopped = new ValueObject<bool>(this, false);
        this.IsStopped.ValueChanged += this.IsStopped_ValueChanged;
        this.DistanceFromTargetToKeep = distanceFromTargetToKeep;


    }

    #region Event handlers

    /// <summary>
    /// Event handler for the IsStopped ValueChanged event.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    void IsStopped_ValueChanged(object sender, ValueChangedEventArgs<bool> args)
    {
        // Runs when IsStopped turns true: movement is halted and both modes are cleared, so the
        // next Update chooses straight walk or path from scratch.
        if (args.Value == true)
        {
            this.MovementAI.StopMovement();
            followPathState = null;
            isStraightPathSet = false;
        }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Target position.
    /// </summary>
    public IVector3 Target { get; protected set; }

    public IAgentAI AgentAI { get; protected set; }

    /// <summary>
    /// Gets a value indicating whether the NavigatorTMP is ready for an update.
    /// </summary>
    /// <value>
    ///     <c>true</c> if is ready for update; otherwise, <c>false</c>.
    /// </value>
    public bool IsReady
    {
        get
        {
            // Ready once a straight walk has been ordered or the requested path has come back; a
            // pending path request is not ready.
            return this.isStraightPathSet || (this.followPathState != null && this.followPathState.PathCalculated);
        }
    }

    /// <summary>
    /// The distance from the target the agent will keep. Only 0 value was tested.
    /// </summary>
    public float DistanceFromTargetToKeep { get; set; }

    /// <summary>
    /// MovementAI alias to ease code writing.
    /// </summary>
    IMovementAI MovementAI { get; set; }

    /// <summary>
    /// Stop moving if true
    /// </summary>
    public IValueObject<bool> IsStopped { get; protected set; }
    #endregion

    /// <summary>
    /// Only one of isStraightPathSet and followPathState is active at a time; each branch of Update
    /// clears the other before setting its own.
    /// </summary>
    private bool isStraightPathSet = false;

    private IFollowPathState followPathState = null;

    /// <summary>
    /// Update the Navigator with TMP.
    /// </summary>
    /// <param name="lastPointToTargetValidDistance">
    /// 0 => Use straight walk if exact target is reachable.
    /// >0 => Use path if distance between last point and target is greater than the given distance
    /// </param>
    /// <returns>
    /// True if target is reacheable.
    /// </returns>
    public bool Update(float lastPointToTargetValidDistance)
    {
        return this.Update(lastPointToTargetValidDistance, false);
    }

    /// <summary>
    /// Overloaded method controlling target and raycast checks.
    /// </summary>
    /// <param name="lastPointToTargetValidDistance">
    /// 0 => Use straight walk if exact target is reachable.
    /// >0 => Use path if distance between last point and target is greater than the given distance
    /// </param>
    /// <param name="isTargetOccluded">
    /// True will use the Pathfinding module
    /// False will use simple line projection.
    /// </param>
    /// <returns>
    /// True if target is reacheable.
    /// </returns>
    public bool Update(float lastPointToTargetValidDistance, bool isTargetOccluded)
    {
        return this.Update((lastPoint) =>
        {
            if (!this.Target.IsAvailable)
            {
                return false;
            }

            // A target that became unavailable makes any path end count as invalid, so the caller
            // gets false.
            return (this.Target.Vector3 - lastPoint).magnitude <= lastPointToTargetValidDistance;
        }, isTargetOccluded);
    }

    /// <summary>
    /// Update the Navigator with TMP.
    /// </summary>
    /// <param name="isLastPointOnPathValidDelegate">Use to customize path precision. Set to null to walk the path completly.</param>
    /// <returns>
    /// True if target is reacheable.
    /// </returns>
    public bool Update(Func<Vector3, bool> isLastPointOnPathValidDelegate)
    {
        return this.Update(isLastPointOnPathValidDelegate, false);
    }


    /// <summary>
    /// Update the Navigator with TMP.
    /// </summary>
    /// <param name="isLastPointOnPathValidDelegate">Use to customize path precision. Set to null to walk the path completly.</param>
    /// <param name="isTargetOccluded">Will it use Pathfinding instead of straight walk.</param>
    /// <returns>
    /// True if target is reacheable.
    /// </returns>
    public bool Update(Func<Vector3, bool> isLastPointOnPathValidDelegate, bool isTargetOccluded)
    {
        // A stopped navigator reports reachable so callers do not treat the stop as a failure.
        if (this.IsStopped.Value) // Escape on IsStopped
        {
            return true;
        }

        // With no target there is nothing to move to, so both modes are cleared and the agent
        // stops.
        if (!this.Target.IsAvailable)
        {
            this.isStraightPathSet = false;
            this.followPathState = null;
            this.MovementAI.StopMovement();
            return false;
        }

        Vector3 targetPoint = Target.Vector3;

        // The agent's own root position is the start point, despite the variable name.
        Transform targetTransform = this.AgentAI.Character.AgentRoot.transform;
        Vector3 currentPoint = targetTransform.position;
        float distance = (targetPoint - currentPoint).magnitude;

        // && binds tighter than ||: the kept distance applies only when the target is not
        // occluded, while the locomotion error margin always counts as arrival.
        if (!isTargetOccluded && distance <= this.DistanceFromTargetToKeep
            || distance <= this.MovementAI.LocomotionData.TargetDistanceError)
        {
            this.isStraightPathSet = false;
            this.followPathState = null;
            // On arrival the agent only turns to face the target and no movement order stays
            // active.
            this.MovementAI.RotateToTarget(this.Target);
            return true;
        }

        bool straightPathValid;


        MovementUtils.StraightPathCheckResult straightPathValidityResult =
            MovementUtils.CheckStraightPathValidity(currentPoint, targetPoint, this.MovementAI.PathfindingTags);
        straightPathValid = straightPathValidityResult.IsStraightLineValid;
        // if straight validity is false and last valid path is avaible: checkpath
        if (straightPathValid == false && isLastPointOnPathValidDelegate != null
            && straightPathValidityResult.IsLastValidCellValid
            && isLastPointOnPathValidDelegate(straightPathValidityResult.LastValidPointOnCell))
        {
            straightPathValid = true;
        }

        if (straightPathValid)
        {
            // The line is probed again from both shoulders, half the thickness to each side, so a
            // straight walk is not taken through a gap narrower than the agent.
            float thicknessFix = this.MovementAI.Thickness * .5f;

            Vector3 rightV = targetTransform.right;

            Vector3 currentPointRight = currentPoint + rightV * thicknessFix;
            Vector3 currentPointLeft = currentPoint - rightV * thicknessFix;

            Vector3 leftVector = (targetPoint - currentPointLeft).normalized;
            Vector3 rightVector = (targetPoint - currentPointRight).normalized;


            // Each side probe is only one unit long, from the shoulder point one unit towards the
            // target.
            var straightPathValidityResultRight
                = MovementUtils.CheckStraightPathValidity(currentPointRight, currentPointRight +
                    rightVector, this.MovementAI.PathfindingTags);

            straightPathValid &= straightPathValidityResultRight.IsStraightLineValid;
            // The left probe is skipped once the right probe has failed.
            if (straightPathValid)
            {
                var straightPathValidityResultLeft
                    = MovementUtils.CheckStraightPathValidity(currentPointLeft, currentPointLeft +
                        leftVector, this.MovementAI.PathfindingTags);

                straightPathValid &= straightPathValidityResultLeft.IsStraightLineValid;
            }
        }


        if (straightPathValid)
        {
            // Switching to straight walk drops any running path and stops that movement first.
            if (this.followPathState != null)
            {
                this.followPathState = null;
                this.MovementAI.StopMovement();
            }

            // The straight movement target is set only once, not again on every Update.
            if (!this.isStraightPathSet)
            {
                this.isStraightPathSet = true;
                this.MovementAI.SetMovementTarget(this.Target, true);
            }
        }
        else
        {
            // Switching to path finding cancels the straight walk first.
            if (this.isStraightPathSet)
            {
                this.isStraightPathSet = false;
                this.MovementAI.StopMovement();
            }

            if (this.followPathState == null)
            {
                // The path is requested once; later Updates only poll it until PathCalculated.
                this.followPathState = this.MovementAI.Goto(this.Target);
            }
            else if (this.followPathState.PathCalculated)
            {
                if (isLastPointOnPathValidDelegate != null)
                {
                    if (followPathState.IsLastPointAvailable())
                    {
                        // Reachability is judged by the caller's rule applied to the path's last
                        // point.
                        return isLastPointOnPathValidDelegate(this.followPathState.LastPoint());
                    }
                    else
                    {
                        // A calculated path with no points counts as unreachable.
                        return false;
                    }
                }
                else
                {
                    return this.followPathState.IsExactDestinationReachable;
                }
            }
        }

        // While a path is still being calculated, or during a straight walk, the target is
        // reported reachable.
        return true;
    }
}
