/*
 * Moves an agent along a smoothly drifting random heading. The heading is damped toward a target
 * angle that gets a new random offset of up to 90 degrees either way each time it is reached. It
 * is periodically corrected by probing for a walkable direction and then turned into a movement
 * target a short distance ahead. With WanderInsideCommandArea set and commands present, the agent
 * is kept within command ranges, or sent to the closest command through a
 * GoToClosestStructureBehavior if it is outside them all. A ready special ability is used, and
 * wandering pauses while it is active.
 */
using UnityEngine;

public class WanderBehavior : Behavior
{
    private const float TIME_TO_UPDATE_PROPER_DIRECTION_ANGLE = 0.3f;
    private const float TIME_TO_UPDATE_PROPER_DIRECTION_ANGLE_AFTER_CHANGE = 0.1f;

	private float angle = 0f;
    private float targetAngle = 0f;
    private float angleChangeVelocity = 0f;
    private float walkabilityProbeDistance = 3f;
	private float angleChangeTime = 1f;
	private float maxAngleChangeSpeed = 45f;
	private float maxAngleChange = 90f;
    private float probingAngleStep = 10f;
    /// <summary>
    /// A random starting delay between 0 and 0.3 s staggers the walkability probing of agents
    /// created together.
    /// </summary>
    private float timeLeftToUpdateProperDirectionAngle = Random.Range(0f, TIME_TO_UPDATE_PROPER_DIRECTION_ANGLE);

    public WanderBehavior(IAgentAI agentAI, bool interruptable, bool interruptableByPlayer) :
		base(agentAI, interruptable, interruptableByPlayer)
	{
		MovementAI = agentAI as IMovementAI;
        SensesAI = agentAI as ISensesAI;
        SpecialAI = agentAI as ISpecialAI;

        if (MovementAI == null)
			throw new GameException("'agentAI' is not of type IMovementAI");

        if (SensesAI == null)
            throw new System.ArgumentNullException("'agentAI' is not of type SensesAI");

        if (SpecialAI == null)
            throw new System.ArgumentNullException("'agentAI' is not of type SpecialAI");

        ResetAngle();

		MovementAI.StopMovement ();
    }

    public bool WanderInsideCommandArea { get; set; }
    public IMovementAI MovementAI { get; protected set; }
    public ISensesAI SensesAI { get; protected set; }
    public ISpecialAI SpecialAI { get; protected set; }

    private GoToClosestStructureBehavior<ICommand, UnreachableCommandsBlackBoxMemoryUnit> GoToClosestCommandBehavior { get; set; }

    protected override void OnEnd()
    {
		base.OnEnd();
        if (GoToClosestCommandBehavior != null)
        {
            GoToClosestCommandBehavior.End();
            GoToClosestCommandBehavior = null;
        }
    }

    protected override BehaviorResult OnUpdate(float dTime)
    {
        MovementAI.MovementType = MovementType.Walking;

        // Any nonzero Specialing value on the character model suspends wandering entirely while
        // the behavior keeps running.
        if (AgentAI.Character.CharacterModel.Specialing != 0f)
        {
            return BehaviorResult.running;
        }

        if (SpecialAI.HasSpecial)
        {
            if (SpecialAI.IsSpecialing)
            {
                return BehaviorResult.running;
            }
            else if (SpecialAI.IsSpecialReady)
            {
                SpecialAI.DoSpecial(null);
            }
        }

		// The target counts as reached within 0.1 degrees. For example, with the angle at 30 and
		// the target at 30.05, a random change of -70 moves the target to -39.95 before
		// normalisation.
		if (Mathf.Abs(Mathf.DeltaAngle(angle, targetAngle)) < TIME_TO_UPDATE_PROPER_DIRECTION_ANGLE_AFTER_CHANGE)
		{
            float angleChange = Random.Range(-maxAngleChange, maxAngleChange);
			targetAngle += angleChange;
			targetAngle = MathUtils.AngleNormalized(targetAngle);
            angle = MathUtils.AngleNormalized(angle);
		}

        UnityEngine.Vector3 orientation = AgentAI.Character.Position;

        // The turn rate is capped at 45 degrees per second with a one-second smoothing time, so a
        // 90 degree change takes at least two seconds.
        angle = Mathf.SmoothDampAngle(angle, targetAngle, ref angleChangeVelocity, angleChangeTime, maxAngleChangeSpeed, dTime);
        float properAngle = angle;
        
        timeLeftToUpdateProperDirectionAngle -= dTime;
        // When the countdown expires, a different walkable angle snaps both angles to it and the
        // next probe comes after 0.1 s. Otherwise 0.3 s is added to the leftover time, so -0.02
        // becomes 0.28 and the rhythm doesn't drift.
        if (timeLeftToUpdateProperDirectionAngle <= 0f)
        {
            properAngle = MovementUtils.FindProperDirectionAngle(orientation, angle, probingAngleStep, walkabilityProbeDistance, MovementAI.Thickness, MovementAI.PathfindingTags);
            if (angle != properAngle)
            {
                targetAngle = angle = properAngle;
                timeLeftToUpdateProperDirectionAngle = TIME_TO_UPDATE_PROPER_DIRECTION_ANGLE_AFTER_CHANGE;
            }
            else
                timeLeftToUpdateProperDirectionAngle += TIME_TO_UPDATE_PROPER_DIRECTION_ANGLE;
        }

        // The step target lies 1.5 times the slowdown distance ahead along properAngle, measured
        // from world forward around the up axis. For example, a slowdown distance of 2 puts it 3
        // units away.
        UnityEngine.Vector3 wanderingDirection = Quaternion.AngleAxis(properAngle, Vector3.up) * Vector3.forward * MovementAI.LocomotionData.SlowdownDistance * 1.5f;

        UnityEngine.Vector3 endOrientation = orientation + wanderingDirection;

        if (WanderInsideCommandArea && GameRoot.Instance.StructuresCollection.CommandsCount > 0)
        {
            ICommand[] commands = GameRoot.Instance.StructuresCollection.GetCommands();    
            bool currentPositionInCommand = false;
            bool endPositionInCommands = false;

            foreach (ICommand command in commands)
            {
                if (command.IsPointInRange(orientation))
                {
                    currentPositionInCommand = true;
                }
                if (command.IsPointInRange(endOrientation))
                {
                    endPositionInCommands = true;
                }
            }

            // If the agent is inside a command's range but about to step out of all of them, it
            // turns toward the nearest command containing it, compared by squared distance.
            if (currentPositionInCommand && !endPositionInCommands)
            {
                UnityEngine.Vector3 closestCommandPoint = UnityEngine.Vector3.zero;
                float distanceBetween = float.PositiveInfinity;
                foreach (ICommand nextCommand in commands)
                {
                    if (nextCommand.IsPointInRange(orientation))
                    {
                        float curDistance = (nextCommand.Position - orientation).sqrMagnitude;
                        if (curDistance <= distanceBetween)
                        {
                            distanceBetween = curDistance;
                            closestCommandPoint = nextCommand.Position;
                        }
                    }
                }

                targetAngle = angle = MathUtils.AngleSigned(UnityEngine.Vector3.forward, (closestCommandPoint - orientation).normalized, UnityEngine.Vector3.up);
                // A negative signed angle is shifted by 360 for the target, so -30 becomes 330,
                // while angle keeps -30, which is the same heading.
                if (targetAngle < 0f)
                {
                    targetAngle = targetAngle + 360f;
                }
            }

            // The go-to-command helper is created once when the agent is outside every command
            // both now and after the step. When the agent is back inside, it is ended and the
            // heading is reset.
            if (!currentPositionInCommand && !endPositionInCommands)
            {
                if (GoToClosestCommandBehavior == null)
                {
                    GoToClosestCommandBehavior = new GoToClosestStructureBehavior<ICommand, UnreachableCommandsBlackBoxMemoryUnit>(AgentAI, BlackBoxMemoryUnitIdentifier.UnreachableCommands, Interruptable, InterruptableByPlayer);
                    // Both delegates accept a point only if its horizontal distance to the
                    // command, ignoring height, is within the command's range.
                    GoToClosestCommandBehavior.IsCurrentPathToStructureLastPointValidDelegate = IsDistanceToCommandValid;
                    GoToClosestCommandBehavior.IsPathToStructureValidDelegate = IsPathToCommandValid;
                }
            }
            else if (GoToClosestCommandBehavior != null)
            {
                GoToClosestCommandBehavior.End();
                GoToClosestCommandBehavior = null;
                ResetAngle();
            }
        }

        // While the helper runs and has a destination, it drives movement and the wander target is
        // skipped. A finished or failed helper is dropped, and wandering resumes from the current
        // facing.
        if (WanderInsideCommandArea && GoToClosestCommandBehavior != null)
        {
            BehaviorResult commandResult = GoToClosestCommandBehavior.Update(dTime);
            if (commandResult != BehaviorResult.running)
            {
                GoToClosestCommandBehavior.End();
                GoToClosestCommandBehavior = null;
                ResetAngle();
            }
            else if (GoToClosestCommandBehavior.DestinationStructure != null)
            {
                return BehaviorResult.running;
            }
        }
        
        IVector3 targetPoint = new Vector3Wrapper(endOrientation);
        MovementAI.SetMovementTarget(targetPoint, false);

        return BehaviorResult.running;
    }

    /// <summary>
    /// Aligns both angles with the character's current forward and clears the damping velocity, so
    /// wandering resumes without a sudden turn.
    /// </summary>
    private void ResetAngle()
    {
        targetAngle = angle = MathUtils.AngleSigned(UnityEngine.Vector3.forward, AgentAI.Character.Forward, UnityEngine.Vector3.up);
        angleChangeVelocity = 0f;
    }

    private bool IsPathToCommandValid(PathFinder pathFinder, ICommand command)
    {
        if (!pathFinder.IsLastPointAvailable())
        {
            return false;
        }

        UnityEngine.Vector3 pathFinderLastPoint = pathFinder.LastPoint();

        if ((UnityEngine.Vector3.Scale(command.Position - pathFinderLastPoint, new UnityEngine.Vector3(1, 0, 1))).sqrMagnitude > command.GetCommandRange() * command.GetCommandRange())
        {
            return false;
        }

        return true;
    }

    private bool IsDistanceToCommandValid(UnityEngine.Vector3 position, ICommand command)
    {
        if ((UnityEngine.Vector3.Scale(command.Position - position, new UnityEngine.Vector3(1, 0, 1))).sqrMagnitude > command.GetCommandRange() * command.GetCommandRange())
        {
            return false;
        }

        return true;
    }
}
