/*
 * Chases a target and attacks it when it is in range, unoccluded and within the attack angle, and
 * may also use a web skill on it. An update completes when the target is unavailable or, for a
 * character target, when the relations manager no longer rates it as prey. It fails when
 * FailWhenCannotAttackEnemies holds and attacking is impossible, or when the Navigator fails. The
 * Navigator follows the target's position and is marked stopped in OnEnd.
 */
using UnityEngine;
using Pathfinding;

public class ChaseAttackBehavior : Behavior {

	#region Fields


	#endregion

	#region Constructors

	public ChaseAttackBehavior (IAgentAI agentAI, IAttackTarget chasedTarget, bool interruptable, bool interruptableByPlayer, bool failWhenCannotAttackEnemies)
		: base (agentAI, interruptable, interruptableByPlayer)
	{
		MovementAI = agentAI as IMovementAI;

		AttackAI = agentAI as IAttackAI;

		SensesAI = agentAI as ISensesAI;

		// This cast is not checked, unlike the other three, so OnUpdate tests WebSkillAI for
		// null.
		WebSkillAI = agentAI as IWebSkillAI;

		if (MovementAI == null)
			throw new GameException ("'agentAI' is not of type IMovementAI");

		if (AttackAI == null)
			throw new GameException ("'agentAI' is not of type IAttackAI");

		if (SensesAI == null)
			throw new GameException ("'agentAI' is not of type ISensesAI");

		if (chasedTarget == null)
			throw new System.ArgumentNullException ("chasedTarget");
		FailWhenCannotAttackEnemies = failWhenCannotAttackEnemies;
		AttackTarget = chasedTarget;
	} 
	#endregion

	#region Properties

	private IMovementAI MovementAI { get; set; }
	private IAttackAI AttackAI { get; set; }
	private IWebSkillAI WebSkillAI { get; set; }
	private ISensesAI SensesAI { get; set; }
	private Navigator Navigator { get; set; }
	private IAttackTarget AttackTarget { get; set; }
	public bool FailWhenCannotAttackEnemies { get; set; }
	#endregion
	protected override void OnEnd ()
	{
		if (Navigator != null)
		{
			Navigator.IsStopped.Value = true;
		}
	}

	protected override BehaviorResult OnUpdate (float dTime)
	{
		// Set on every update, so a movement type set elsewhere is overridden while this behavior
		// runs.
		MovementAI.MovementType = MovementType.Running;

		if (AttackTarget.IsAvailable == false)
			return BehaviorResult.completed;
		if (FailWhenCannotAttackEnemies && !AttackAI.CanAttackEnemies)
			return BehaviorResult.failed;
		ICharacter myCharacter = AgentAI.Character;
		ICharacter enemyCharacter = AttackTarget.Object as ICharacter;
		if (enemyCharacter != null)
		{
			CharactersRelation relation = GameRoot.Instance.CharactersRelationsManager.GetRelation(myCharacter, enemyCharacter);
			if (relation != CharactersRelation.Prey)
			{	//when the target is not our prey any more, end this behavior (notice that it wants
				//to kill, because by targeting an ICharacter, we acknowledge it as out prey)
				return BehaviorResult.completed;
			}
		}

		Vector3 attackTargetPosition = AttackTarget.Position.Vector3;

		// Out of range, the Navigator is told only whether the attack is ranged; in range, the
		// occlusion test is used.
		bool attackTargetOccluded = AttackAI.IsAttackRanged;
		if (AttackAI.IsAttackAttackTargetInDistance(AttackTarget))
		{
			attackTargetOccluded = AttackAI.IsAttackAttackTargetOccluded(AttackTarget);
			if (!attackTargetOccluded &&
				AttackAI.IsAttackPointInAngle(attackTargetPosition) &&
				AttackAI.CanAttackEnemies && AttackAI.ReadyToAttack)
			{
				AttackAI.Attack(AttackTarget);
			}
		}


		// The first update only builds the Navigator. From the next update on it is updated with
		// AttackDistance plus half the target size as both distances.
		if (Navigator == null)
		{
			Navigator = new Navigator (AgentAI, AttackTarget.Position);
		} else
		if (!Navigator.Update (dTime,
			AttackAI.AttackDistance + AttackTarget.Size / 2.0f,
			AttackAI.AttackDistance + AttackTarget.Size / 2.0f, attackTargetOccluded))
			return BehaviorResult.failed;
		// Tried after movement on every update, only for agents implementing IWebSkillAI and only
		// when every range, occlusion, angle and readiness check passes.
		if (WebSkillAI != null && WebSkillAI.WebSkillEnabled &&
			WebSkillAI.IsWebSkillAttackTargetInDistance(AttackTarget) &&
			!WebSkillAI.IsWebSkillAttackTargetOccluded(AttackTarget) &&
			WebSkillAI.IsWebSkillPointInAngle(attackTargetPosition) &&
			WebSkillAI.CanWebSkill)
		{
			WebSkillAI.DoWebSkill(AttackTarget);
		}
		return BehaviorResult.running;
	}
}
