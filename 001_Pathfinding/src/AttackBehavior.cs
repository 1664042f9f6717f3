/*
 * Drives an agent to chase and attack the nearest remembered prey. Each OnUpdate re-picks the
 * closest character from the senses memory and finishes once that target is gone, expired,
 * disabled or dead. It attacks when the target is in range, unoccluded and within the attack
 * angle, and otherwise keeps a Navigator steering toward it. SetNewPrey resets the cached target
 * data and drops the current Navigator so that a fresh one aimed at the new prey gets built. OnEnd
 * stops any Navigator that is still running.
 */
using UnityEngine;

public class AttackBehavior : Behavior
{

	private IMovementAI MovementAI { get; set; }
	private IAttackAI AttackAI { get; set; }
	private IWebSkillAI WebSkillAI { get; set; }
	private ISensesAI SensesAI { get; set; }
	private ICharacter TargetCharacter { get; set; }
	private IAttackTarget AttackTarget { get; set; }
	private IStatusAI TargetStatusAI { get; set; }
	private Navigator Navigator { get; set; }
	private MemoryUnitAboutCharacter TargetCharacterMemoryUnit { get; set; }

	/// <summary>
	/// The agent must implement the movement, attack and senses interfaces, or construction throws.
	/// The web skill interface is optional and stays null when the agent lacks it.
	/// </summary>
	public AttackBehavior(IAgentAI agentAI, bool interruptable, bool interruptableByPlayer)
		: base(agentAI, interruptable, interruptableByPlayer)
	{
		MovementAI = agentAI as IMovementAI;
		AttackAI = agentAI as IAttackAI;
		SensesAI = agentAI as ISensesAI;
		WebSkillAI = agentAI as IWebSkillAI;
		
		if (MovementAI == null)
		{
			throw new GameException("'agentAI' is not of type IMovementAI");
		}
		if (AttackAI == null)
		{
			throw new GameException("'agentAI' is not of type IAttackAI");
		}
		if (SensesAI == null)
		{
			throw new GameException("'agentAI' is not of type ISensesAI");
		}
	}

	protected override void OnEnd()
	{
		if (Navigator != null)
		{
			Navigator.IsStopped.Value = true;
			Navigator = null;
		}
	}

	/// <summary>
	/// Accepts null, which clears every target field; OnUpdate then completes because
	/// TargetCharacterMemoryUnit is null.
	/// </summary>
	public void SetNewPrey(MemoryUnitAboutCharacter characterMemUnit)
	{
		TargetCharacterMemoryUnit = characterMemUnit;
		TargetCharacter = characterMemUnit != null ? characterMemUnit.Character : null;
		TargetStatusAI = null;
		AttackTarget = null;

		if (TargetCharacter != null)
		{
			TargetStatusAI = TargetCharacter.AgentAI as IStatusAI;
			MovementAI.RotateToTarget(new Vector3Character(TargetCharacter));

			// Searches upward from the target's root transform for the component that exposes its
			// attack target.
			AttackTarget = ObjectUtils.FindComponentUp<IAttackTargetComponent>(TargetCharacter.AgentRoot.transform).AttackTarget;
		}

		// The old Navigator was headed for the previous prey, so it is stopped and discarded;
		// OnUpdate creates a new one in the same tick.
		if (Navigator != null)
		{
			Navigator.IsStopped.Value = true;
			Navigator = null;
		}
	}

	protected override BehaviorResult OnUpdate(float dTime)
	{
		MovementAI.MovementType = MovementType.Running;

		MemoryUnitAboutCharacter closestCharacterMemoryUnit = SensesAI.PreysMemory.GetClosestCharacter();
		if (closestCharacterMemoryUnit != TargetCharacterMemoryUnit)
		{
			SetNewPrey(closestCharacterMemoryUnit);
		}

		// A memory unit whose Lifetime has run down to zero or below counts as a lost target.
		if (TargetCharacterMemoryUnit == null || TargetCharacterMemoryUnit.Lifetime <= 0)
		{
			return BehaviorResult.completed;
		}

		if (TargetCharacter.IsDestroyed || !TargetCharacter.Enabled)
		{
			return BehaviorResult.completed;
		}

		if (TargetStatusAI != null && TargetStatusAI.HealthStatus.IsDead)
		{
			return BehaviorResult.completed;
		}

		// Starts from whether the attack is ranged. When the target is within attack distance,
		// this is replaced by the occlusion result, and the final value is handed to
		// Navigator.Update.
		bool isAttackRange = AttackAI.IsAttackRanged;
		if (AttackAI.IsAttackAttackTargetInDistance(AttackTarget))
		{
			isAttackRange = AttackAI.IsAttackAttackTargetOccluded(AttackTarget);
			if (!isAttackRange)
			{
				if (AttackAI.IsAttackPointInAngle(AttackTarget.Position.Vector3) && AttackAI.CanAttackEnemies &&
					AttackAI.ReadyToAttack)
				{
					AttackAI.Attack(AttackTarget);
				}
			}
		}

		// On the tick the Navigator is created it is not stepped; stepping starts on the next
		// tick. Both distance arguments are the attack distance plus half the target size, so
		// AttackDistance 2 and Size 1 give 2.5.
		if (Navigator == null)
		{
			Navigator = new Navigator(AgentAI, new Vector3Character(TargetCharacter));
		}
		else if (!Navigator.Update(dTime, AttackAI.AttackDistance + AttackTarget.Size / 2, AttackAI.AttackDistance + AttackTarget.Size / 2, isAttackRange))
		{
			return BehaviorResult.failed;
		}
        
		// The web skill is used independently of the normal attack, and only when every range,
		// occlusion, angle and readiness check passes.
		if (WebSkillAI != null && WebSkillAI.WebSkillEnabled && WebSkillAI.IsWebSkillAttackTargetInDistance(AttackTarget) &&
			!WebSkillAI.IsWebSkillAttackTargetOccluded(AttackTarget) &&
			WebSkillAI.IsWebSkillPointInAngle(AttackTarget.Position.Vector3) &&
			WebSkillAI.CanWebSkill)
		{
			WebSkillAI.DoWebSkill(AttackTarget);
		}
		
		// Losing the ability to attack fails the behavior even after a successful navigation step.
		if (!AttackAI.CanAttackEnemies)
		{
			return BehaviorResult.failed;
		}

		return BehaviorResult.running;
	}
}
