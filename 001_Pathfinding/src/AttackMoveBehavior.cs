/*
 * Moves an agent toward a fixed destination while attacking prey met on the way. Each OnUpdate
 * fails if the destination becomes unavailable or a Navigator step fails. It then picks the
 * closest living prey in the sensorium, and when that prey is within attack distance and
 * unoccluded it stops the Navigator and attacks. While no target is held, a Navigator toward the
 * destination is created, so movement resumes after a fight. The behavior completes once the agent
 * is within SuccessfulDistanceFromTarget of the destination on the horizontal plane.
 */
using System;
using UnityEngine;

public class AttackMoveBehavior : Behavior
{
	private float sqrSuccessfulDistanceFromTarget;
	private float successfulDistanceFromTarget;

	private IMovementAI MovementAI { get; set; }
	private IAttackAI AttackAI { get; set; }
	private ISensesAI SensesAI { get; set; }
	private IVector3 Destination { get; set; }
	private IFollowPathState FollowPathState { get; set; }
	private Navigator Navigator { get; set; }

	/// <summary>
	/// The setter also caches the squared distance used by the completion test. Until it is set
	/// both are zero, so completion needs the agent to match the destination exactly in X and Z.
	/// </summary>
	public float SuccessfulDistanceFromTarget
	{
		get { return successfulDistanceFromTarget; }
		set
		{
			if (successfulDistanceFromTarget == value)
			{
				return;
			}
			successfulDistanceFromTarget = value;
			sqrSuccessfulDistanceFromTarget = value * value;
		}
	}

	public float LastPointToTargetValidDistance { get; set; }

	public MovementType MovementType { get; set; }

	public bool FailWhenCannotAttackEnemies { get; set; }

	private IAttackTarget TargetedCharacterAttackTarget { get; set; }
	private ICharacter TargetedCharacter { get; set; }
	
	/// <summary>
	/// Movement defaults to walking. The agent must implement the movement, attack and senses
	/// interfaces and destination must be non-null, or construction throws.
	/// </summary>
	public AttackMoveBehavior(IAgentAI agentAI, IVector3 destination, bool failWhenCannotAttackEnemies, bool interruptable, bool interruptableByPlayer)
		: base(agentAI, interruptable, interruptableByPlayer)
	{
		MovementType = MovementType.Walking;
		FailWhenCannotAttackEnemies = failWhenCannotAttackEnemies;
		LastPointToTargetValidDistance = 0;

		Destination = destination;

		MovementAI = agentAI as IMovementAI;
		if (MovementAI == null)
		{
			throw new GameException("'agentAI' is not of type IMovementAI");
		}

		AttackAI = agentAI as IAttackAI;
		if (AttackAI == null)
		{
			throw new GameException("'agentAI' is not of type IAttackAI");
		}

		SensesAI = agentAI as ISensesAI;
		if (SensesAI == null)
		{
			throw new GameException("'agentAI' is not of type ISensesAI");
		}

		if (destination == null)
		{
			throw new ArgumentNullException("destination");
		}
	}

	/// <summary>
	/// Stops the Navigator without discarding it, then runs the base end logic.
	/// </summary>
	protected override void OnEnd()
	{
		if (Navigator != null)
		{
			Navigator.IsStopped.Value = true;
		}
		base.OnEnd();
	}

	protected override BehaviorResult OnUpdate(float dTime)
	{
		if (!Destination.IsAvailable)
		{
			return BehaviorResult.failed;
		}

		MovementAI.MovementType = MovementType;

		var canAttackEnemies = AttackAI.CanAttackEnemies;
		// With FailWhenCannotAttackEnemies set, losing the ability to attack ends the behavior as
		// failed instead of just skipping combat.
		if (FailWhenCannotAttackEnemies && !canAttackEnemies)
		{
			return BehaviorResult.failed;
		}

		// A Navigator is created only while no character is targeted, so it is rebuilt from the
		// destination as soon as the target is dropped.
		if(Navigator == null && TargetedCharacter == null)
		{
			Navigator = new Navigator(AgentAI, Destination);
		}
		if(Navigator != null && !Navigator.Update(dTime))
		{
			return BehaviorResult.failed;
		}

		// No prey is looked up while attacking is impossible, so any held target is released
		// below.
		MemoryUnitAboutCharacter closestCharacterMemoryUnit = !canAttackEnemies ? null : SensesAI.PreysMemory.GetClosestCharacterInSensorium();
		if(closestCharacterMemoryUnit != null)
		{
			IStatusAI closestCharacterStatus = closestCharacterMemoryUnit.Character.AgentAI as IStatusAI;
			if (closestCharacterStatus != null && closestCharacterStatus.HealthStatus.IsDead)
			{
				closestCharacterMemoryUnit = null;
			}
		}

		if (closestCharacterMemoryUnit == null)
		{
			TargetedCharacter = null;
		}
		else
		{
			// For a new target, its attack target is found up the hierarchy from its root. The
			// agent turns to face it only if it is already in attack distance; otherwise the
			// target is dropped at once.
			if (closestCharacterMemoryUnit.Character != TargetedCharacter)
			{
				TargetedCharacter = closestCharacterMemoryUnit.Character;
				TargetedCharacterAttackTarget = ObjectUtils.FindComponentUp<IAttackTargetComponent>(TargetedCharacter.AgentRoot.transform).AttackTarget;
				if (AttackAI.IsAttackAttackTargetInDistance(TargetedCharacterAttackTarget))
				{
					MovementAI.RotateToTarget(new Vector3Character(TargetedCharacter));
				}
				else
				{
					TargetedCharacter = null;
				}
			}

			if (AttackAI.IsAttackAttackTargetInDistance(TargetedCharacterAttackTarget))
			{
				if (!AttackAI.IsAttackAttackTargetOccluded(TargetedCharacterAttackTarget))
				{
					// The Navigator is nulled as well as halted so that the next tick without a
					// target builds a new one toward the destination.
					if (Navigator != null)
					{
						Navigator.IsStopped.Value = true;
						Navigator = null;
					}

					if (AttackAI.IsAttackPointInAngle(TargetedCharacterAttackTarget.Position.Vector3) && canAttackEnemies &&
					    AttackAI.ReadyToAttack)
					{
						AttackAI.Attack(TargetedCharacterAttackTarget);
					}
				}
			}
			else
			{
				TargetedCharacter = null;
			}
		}

		// Scaling by (1,0,1) ignores height. Example: an agent at (3,5,4) and a destination at
		// (0,0,0) give (3,0,4), whose squared magnitude is 25, which completes when
		// SuccessfulDistanceFromTarget is 5 or more.
		Vector3 directionVectorFromTarget = Vector3.Scale(AgentAI.Character.Position - Destination.Vector3, new Vector3(1,0,1));
		if(directionVectorFromTarget.sqrMagnitude <= sqrSuccessfulDistanceFromTarget)
		{
			return BehaviorResult.completed;
		}

		return BehaviorResult.running;
	}
}
