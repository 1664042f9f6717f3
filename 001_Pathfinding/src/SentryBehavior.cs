/// <summary>
/// Keeps an agent guarding in place. Each update it picks the closest prey it senses, or else the
/// closest remembered prey still within sensing distance. It attacks that prey and, if it has an
/// enabled web skill, webs it, without moving toward it. With no live prey it turns back to
/// FacingDirection, which starts as the direction the character faced at construction, and idles
/// through an inner IdleBehavior once aligned. It never finishes by itself.
/// </summary>
public class SentryBehavior : Behavior
{
    public SentryBehavior(IAgentAI agentAI, bool interruptable, bool interruptableByPlayer) :
		base(agentAI, interruptable, interruptableByPlayer)
	{
        MovementAI = agentAI as IMovementAI;
        AttackAI = agentAI as IAttackAI;
        SensesAI = agentAI as ISensesAI;
        WebSkillAI = agentAI as IWebSkillAI;

		if (MovementAI == null)
			throw new GameException("'agentAI' is not of type IMovementAI");

        if (AttackAI == null)
            throw new GameException("'agentAI' is not of type IAttackAI");

        if (SensesAI == null)
            throw new GameException("'agentAI' is not of type ISensesAI");

        FacingDirection = new Vector3Wrapper(AgentAI.Character.Orientation * UnityEngine.Vector3.forward);
	}

	private IMovementAI MovementAI { get; set; }
    private IAttackAI AttackAI { get; set; }
    private IWebSkillAI WebSkillAI { get; set; }
    private ISensesAI SensesAI { get; set; }
    private ICharacter TargetCharacter { get; set; }
	private MemoryUnitAboutCharacter TargetCharacterMemoryUnit { get; set; }
    private IAttackTarget AttackTarget { get; set; }
    private IStatusAI TargetStatusAI { get; set; }
    private Navigator Navigator { get; set; }
	private IdleBehavior IdleBehavior { get; set; }
    public IVector3 FacingDirection { get; set; }
    private bool RotatingToFacingDirection { get; set; }
    
    protected override void OnEnd()
    {
        if (IdleBehavior != null)
        {
            IdleBehavior.End();
            IdleBehavior = null;
        }
        MovementAI.StopMovement();
    }

    /// <summary>
    /// Switching prey clears the cached status AI and attack target. For a non-null prey it then
    /// turns toward it and takes the attack target from the IAttackTargetComponent found through
    /// ObjectUtils.FindComponentUp from the prey's root transform.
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
            AttackTarget = ObjectUtils.FindComponentUp<IAttackTargetComponent>(TargetCharacter.AgentRoot.transform).AttackTarget;
        }
    }

    protected override BehaviorResult OnUpdate(float dTime)
    {
        MovementAI.MovementType = MovementType.Walking;

        var characterMemUnit = SensesAI.PreysMemory.GetClosestCharacterInSensorium();
        if (characterMemUnit == null)
        {
            characterMemUnit = SensesAI.PreysMemory.GetClosestCharacter();
            // A remembered prey counts only while its position, allowing for its size, is within
            // sensing distance; otherwise the agent has no prey.
            if (characterMemUnit != null && !SensesAI.IsPointInDistance(characterMemUnit.Character.Position, characterMemUnit.Character.Size))
                characterMemUnit = null;
        }

        ICharacter closestPrey = characterMemUnit != null ? characterMemUnit.Character : null;

        if (closestPrey != TargetCharacter)
        {
            SetNewPrey(characterMemUnit);
        }

        if (TargetCharacter != null)
        {
            // A destroyed, disabled or dead target is dropped, which sends the agent back to its
            // facing direction in this same update.
            if (TargetCharacter.IsDestroyed || !TargetCharacter.Enabled || TargetStatusAI.HealthStatus.IsDead)
            {
                SetNewPrey(null);
            }
        }

        if (TargetCharacter == null)
        {
            UnityEngine.Vector3 agentFacingDirection = AgentAI.Character.Orientation * UnityEngine.Vector3.forward;
            float angleToFacingDirection = UnityEngine.Vector3.Angle(agentFacingDirection, FacingDirection.Vector3);

            // The agent counts as aligned once the angle is within the locomotion AngleError. For
            // example, with an error of 5 and an angle of 12 degrees, it keeps rotating and any
            // idle is ended.
            if (MovementAI.LocomotionData.AngleError < angleToFacingDirection)
            {
                if (IdleBehavior != null)
                {
                    IdleBehavior.End();
                    IdleBehavior = null;
                }
                // While the agent is misaligned, the rotation request is issued on each update,
                // aimed at a point built from the agent's position and FacingDirection.
                if (!RotatingToFacingDirection)
                {
                    IVector3 startPoint = new Vector3Character(AgentAI.Character);
                    MovementAI.RotateToTarget(new Vector3ShiftVector3(startPoint, FacingDirection));
                }
                return BehaviorResult.running;
            }

            RotatingToFacingDirection = false;
            if (IdleBehavior == null)
            {
                IdleBehavior = new IdleBehavior(AgentAI, Interruptable, InterruptableByPlayer);
            }
            return IdleBehavior.Update(dTime);
        }

        if (IdleBehavior != null)
        {
            IdleBehavior.End();
            IdleBehavior = null;
        }
        
        bool fireFailed = AttackAI.IsAttackRanged;

        // An attack is made only when the target is in range, not occluded and within the attack
        // angle, and the agent can attack and is ready.
        if (AttackAI.IsAttackAttackTargetInDistance(AttackTarget))
        {
            fireFailed = AttackAI.IsAttackAttackTargetOccluded(AttackTarget);

            if (!fireFailed)
            {
                if (AttackAI.IsAttackPointInAngle(AttackTarget.Position.Vector3)
                    && AttackAI.CanAttackEnemies
                    && AttackAI.ReadyToAttack)
                {
                    AttackAI.Attack(AttackTarget);
                }
            }
        }

        // The web skill is checked independently of the attack, so both can fire in the same
        // update.
        if (WebSkillAI != null && WebSkillAI.WebSkillEnabled 
            && WebSkillAI.IsWebSkillAttackTargetInDistance(AttackTarget) 
            && !WebSkillAI.IsWebSkillAttackTargetOccluded(AttackTarget)
            && WebSkillAI.IsWebSkillPointInAngle(AttackTarget.Position.Vector3)
            && WebSkillAI.CanWebSkill)
        {
            WebSkillAI.DoWebSkill(AttackTarget);
        }

        return BehaviorResult.running;
    }
}
