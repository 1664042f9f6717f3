/*
 * Drives an agent toward a fixed attack target and attacks it when it is in range, unoccluded and
 * within the attack angle. Whenever the agent can attack enemies, it turns instead to the closest
 * living prey it senses. Each update returns completed once the target is unavailable, failed when
 * FailWhenCannotAttackEnemies holds and attacking is impossible or when the Navigator fails, and
 * running otherwise. The Navigator heads for the destination read from the target at construction;
 * it is stopped and dropped while a sensed character can be hit, and rebuilt once no character is
 * targeted.
 */
using UnityEngine;
using System;

public class AttackTargetMoveBehavior : Behavior {
	#region Static memebers

	#endregion

	#region Fields

	#endregion

	#region Constructors

	public AttackTargetMoveBehavior (IAgentAI agentAI, IAttackTarget attackTarget, bool interruptable, bool interruptableByPlayer, bool failWhenCannotAttackEnemies)
		: base (agentAI, interruptable, interruptableByPlayer)
	{
		// MovementType is copied into MovementAI on every update, so a change made after
		// construction takes effect on the next update.
		MovementType = MovementType.Running;

		if (attackTarget == null)
			throw new System.ArgumentNullException ("attackTarget");

		AttackTarget = attackTarget;
		FailWhenCannotAttackEnemies = failWhenCannotAttackEnemies;
		LastPointToTargetValidDistance = 0.0f;
		Destination = attackTarget.Position;

		MovementAI = agentAI as IMovementAI;
		if (MovementAI == null)
			throw new GameException ("'agentAI' is not of type IMovementAI");

		AttackAI = agentAI as IAttackAI;
		if (AttackAI == null)
			throw new GameException ("'agentAI' is not of type IAttackAI");

		SensesAI = agentAI as ISensesAI;
		if (SensesAI == null)
			throw new GameException ("'agentAI' is not of type ISensesAI");
	}
	#endregion

	#region Properties

	private IMovementAI MovementAI { get; set; }
	private IAttackAI AttackAI { get; set; }
	private ISensesAI SensesAI { get; set; }
	private IVector3 Destination { get; set; }
	private IFollowPathState FollowPathState { get; set; }

	private Navigator Navigator { get; set; }


	private float successfulDistanceFromTarget;
	private float sqrSuccessfulDistanceFromTarget;
	public float SuccessfulDistanceFromTarget {
		get { return successfulDistanceFromTarget; }
		// The square is recomputed only when the value changes; setting 3 stores 9 in
		// sqrSuccessfulDistanceFromTarget.
		set {
			if (successfulDistanceFromTarget == value)
				return;

			successfulDistanceFromTarget = value;
			sqrSuccessfulDistanceFromTarget = value * value;
		}
	}

	public float LastPointToTargetValidDistance { get; set; }
	public MovementType MovementType { get; set; }

	private IAttackTarget AttackTarget { get; set; }

	private IAttackTarget TargetedCharacterAttackTarget { get; set; }
	private ICharacter TargetedCharacter { get; set; }

	public bool FailWhenCannotAttackEnemies { get; set; }
	#endregion

	protected override void OnEnd ()
	{
		if (Navigator != null)
			Navigator.IsStopped.Value = true;

		base.OnEnd ();
	}

	protected override BehaviorResult OnUpdate (float dTime)
	{
		if (AttackTarget.IsAvailable == false)
			return BehaviorResult.completed;

		MovementAI.MovementType = MovementType;
		bool canAttackEnemies = AttackAI.CanAttackEnemies;

		if (FailWhenCannotAttackEnemies && !canAttackEnemies)
			return BehaviorResult.failed;

		// The Navigator is created only when no sensed character is targeted. After the character
		// branch drops it, it is rebuilt here once that character is lost.
		if (Navigator == null && TargetedCharacter == null)
			Navigator = new Navigator (AgentAI, Destination);

		MemoryUnitAboutCharacter closestCharacterInSensorium =
			canAttackEnemies ?
			SensesAI.PreysMemory.GetClosestCharacterInSensorium () :
			null;
		// Prey counts only when the agent can attack. A prey whose status reports dead is ignored,
		// while one without an IStatusAI is kept.
		if (closestCharacterInSensorium != null)
		{
			IStatusAI targetStatusAI = closestCharacterInSensorium.Character.AgentAI as IStatusAI;
			if (targetStatusAI != null && targetStatusAI.HealthStatus.IsDead)
				closestCharacterInSensorium = null;
		}
		if (closestCharacterInSensorium == null)
		{
			TargetedCharacter = null;

			Vector3 attackTargetPosition = AttackTarget.Position.Vector3;
			// Out of attack range, the flag passed to the Navigator is just IsAttackRanged; in
			// range, the real occlusion test replaces it.
			bool attackTargetOccluded = AttackAI.IsAttackRanged;
			if (AttackAI.IsAttackAttackTargetInDistance(AttackTarget))
			{
				attackTargetOccluded = AttackAI.IsAttackAttackTargetOccluded(AttackTarget);
				if (!attackTargetOccluded &&
					AttackAI.IsAttackPointInAngle(attackTargetPosition) &&
					canAttackEnemies && AttackAI.ReadyToAttack)
				{
					AttackAI.Attack(AttackTarget);
				}
			}

			// The null check covers the update in which a targeted character was just lost:
			// creation above was skipped, so the Navigator appears on the next update. Both
			// distances are AttackDistance plus half the target size, e.g. 2 + 1/2 = 2.5.
			if (Navigator != null	&& Navigator.Update (dTime,
				AttackAI.AttackDistance + AttackTarget.Size / 2.0f,
				AttackAI.AttackDistance + AttackTarget.Size / 2.0f,
				attackTargetOccluded) == false)
				return BehaviorResult.failed;
		}
		else
		{

			// A newly closest character has its attack target found through its agent root and is
			// faced if in range. Otherwise TargetedCharacter is cleared so it is picked again next
			// update, while TargetedCharacterAttackTarget keeps the lookup used below.
			if (closestCharacterInSensorium.Character != TargetedCharacter)
			{
				TargetedCharacter = closestCharacterInSensorium.Character;
				TargetedCharacterAttackTarget = TargetedCharacter.AgentRoot.transform.FindComponentUp<IAttackTargetComponent>().AttackTarget;

				if (AttackAI.IsAttackAttackTargetInDistance(TargetedCharacterAttackTarget))
				{
					MovementAI.RotateToTarget(new Vector3Character(TargetedCharacter));
				}
				else
				{
					TargetedCharacter = null;
				}
			}
			Vector3 attackTargetPosition = TargetedCharacterAttackTarget.Position.Vector3;
			if (AttackAI.IsAttackAttackTargetInDistance(TargetedCharacterAttackTarget))
			{
				if (!AttackAI.IsAttackAttackTargetOccluded(TargetedCharacterAttackTarget))
				{
					// Stopping and dropping the Navigator leaves the agent in place while it
					// fights a character in clear range.
					if (Navigator != null)
					{
						Navigator.IsStopped.Value = true;
						Navigator = null;
					}
					if (AttackAI.IsAttackPointInAngle(attackTargetPosition) &&
						AttackAI.ReadyToAttack)
					{
						AttackAI.Attack(TargetedCharacterAttackTarget);
					}
				}
			}
			else
			{
				// Losing range clears the target, which lets the next update rebuild the Navigator
				// and pick the closest prey again.
				TargetedCharacter = null;
			}
		}
		return BehaviorResult.running;
	}

	#region Callbacks


	#endregion
}
