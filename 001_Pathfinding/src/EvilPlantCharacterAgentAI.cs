/*
 * Drives a stationary enemy character that can spit projectiles, reacts to spells and tracks
 * health and stamina through its character model. Each Update first removes the character once its
 * dying animation has finished, leaving a ghost prefab in its place. While the character is alive,
 * Update keeps it idling and releases spits that were queued with StartSpitting. A spit is
 * released when the attack animation passes SpitAnimationPosition, and the projectile is launched
 * toward the centre of a random grid cell chosen with the walkable tag mask. The constructor
 * attaches spell-target components to the character's root and points them at the On... handlers,
 * which apply damage, status effects or healing.
 */
using System;
using UnityEngine;
using Pathfinding;

public class EvilPlantCharacterAgentAI : Destroyable, IAgentAI, IStatusAI
{
    /// <summary>
    /// Backing field for Behavior; it is changed only through the Behavior setter and
    /// ReclaimBehavior.
    /// </summary>
    private IBehavior behavior;
    

    /// <summary>
    /// Passed to MovementUtils.GetRandomCell each time a drop point is picked for a spit.
    /// </summary>
    private int maxRandomTries = 1000;
	
    public EvilPlantCharacterAgentAI (ICharacter character, AIType aIType, float spitAnimationPosition, 
        GameObject spitObjectPrefab, TagMask walkableTags, GameObject dyingEffectPrefab)
    {
        // The value object starts as false and is set to true straight away, so the agent ends
        // construction as autonomous.
        IsAutonomous = new ValueObject<bool>(this, false);

        IsAutonomous.Value = true;
        DyingEffectPrefab = dyingEffectPrefab;
        WalkableMask = walkableTags;
        SpitAnimationPosition = spitAnimationPosition;
        SpitObjectPrefab = spitObjectPrefab;
        
        Character = character;
        CharacterModel = Character.CharacterModel;
        AIType = aIType;
        Memory = new BlackBoxMemory();
        // Each spell component added to AgentRoot gets a delegate bound to this instance, so
        // spells cast on that object reach the matching handler below.
        BlastSpellTargetDelegated blastDelegate = new BlastSpellTargetDelegated(OnBlast);
        Character.AgentRoot.AddComponent<BlastSpellTargetComponent>().BlastSpellTarget = blastDelegate;
        
        HasteSpellTargetDelegated hasteDelegate = new HasteSpellTargetDelegated(OnHaste);
        Character.AgentRoot.AddComponent<HasteSpellTargetComponent>().HasteSpellTarget = hasteDelegate;
        SlowSpellTargetDelegated slowDelegate = new SlowSpellTargetDelegated(OnSlow);
        Character.AgentRoot.AddComponent<SlowSpellTargetComponent>().SlowSpellTarget = slowDelegate;
        ReplenishSpellTargetDelegated replenishDelegate = new ReplenishSpellTargetDelegated(OnReplenish);
        Character.AgentRoot.AddComponent<ReplenishSpellTargetComponent>().ReplenishSpellTarget = replenishDelegate;
        BurnSpellTargetDelegated burnDelegate = new BurnSpellTargetDelegated(OnBurn);
        Character.AgentRoot.AddComponent<BurnSpellTargetComponent>().BurnSpellTarget = burnDelegate;
        GrowthSpellTargetDelegated growthDelegate = new GrowthSpellTargetDelegated(OnGrowth);
        Character.AgentRoot.AddComponent<GrowthSpellTargetComponent>().GrowthSpellTarget = growthDelegate;
    }
    


    #region IAgentAI implementation
    public event EventHandler<ValueChangedEventArgs<IBehavior>> BehaviorChanged;
    public bool Suspended {get; set;}
    public AIType AIType {get; set;}
    public ICharacter Character {get; set;}

    /// <summary>
    /// A second assignment of the same reference does nothing. Otherwise the new behavior is stored
    /// first, then the old one is ended, then BehaviorChanged fires with the new value. Assigning
    /// null ends the current behavior, which is how OnDestroy clears it.
    /// </summary>
    public IBehavior Behavior {
        get {
            return this.behavior;
        }
        set {
            if (this.behavior == value) {
                return;
            }
            IBehavior old = this.behavior;
            this.behavior = value;
            if (old != null) {
                old.End();
            }
            if (BehaviorChanged != null) {
                BehaviorChanged (this, new ValueChangedEventArgs<IBehavior>(this.behavior));
            }
        }
    }

    /// <summary>
    /// Detaches the current behavior without calling End and hands it to the caller.
    /// BehaviorChanged fires with null only if a behavior was actually attached.
    /// </summary>
    public IBehavior ReclaimBehavior ()
    {
        IBehavior old = this.behavior;
        this.behavior = null;
        if (old != null && BehaviorChanged != null) {
            BehaviorChanged (this, new ValueChangedEventArgs<IBehavior>(this.behavior));
        }
        return old;
    }

    public AnimalModelComponent CharacterModel {get; set;}
    public BlackBoxMemory Memory {get; protected set;}

    #endregion
	
    public bool StayAfterDeath {
        get;
        set;
    }

    public bool SpittingEnabled
    {
        get;
        set;
    }

    private float SpitAnimationPosition
    {
        get;
        set;
    }

    /// <summary>
    /// Number of spits still waiting to be released. StartSpitting increments it and Update
    /// decrements it once a projectile has been launched.
    /// </summary>
    private int PendingSpits
    {
        get;
        set;
    }

    private bool IsSpitPending
    {
        get { return PendingSpits > 0; }
    }

    /// <summary>
    /// True from the moment the attack animation is started for a spit until that spit's projectile
    /// is launched.
    /// </summary>
    private bool Spitting
    {
        get;
        set;
    }

    private bool Spited
    {
        get;
        set;
    }

    private GameObject SpitObjectPrefab
    {
        get;
        set;
    }

    /// <summary>
    /// Looked up and cached the first time Update reaches the spitting code.
    /// </summary>
    private AnimationState AttackAnimationState
    {
        get;
        set;
    }

    private TagMask WalkableMask
    {
        get;
        set;
    }

    private GameObject DyingEffectPrefab
    {
        get;
        set;
    }

    private GameObject DyingEffect
    {
        get;
        set;
    }

    public IValueObject<bool> IsAutonomous {get; protected set;}

    public void FixedUpdate(float dTime)
    {
        if (Suspended) {
            return;
        }
    }

    public void Update (float dTime)
    {
        // This death cleanup runs before the Suspended check, so a suspended character is still
        // removed once its dying animation has finished. The ghost is spawned at the character's
        // last position and orientation, and only if the model has a ghost prefab.
        if (!StayAfterDeath) {
            if (this.Character.CharacterModel.IsDead && this.Character.CharacterModel.DyingFinished) {
                Vector3 position = Character.Position;
                Quaternion rotation = Character.Orientation;

                GameObject ghostPrefab = Character.CharacterModel.deathGhostPrefab;
                if (ghostPrefab != null) {
                    GameObject characterGhost = GameObject.Instantiate (ghostPrefab, position, rotation) as GameObject;
                    CharacterGhostComponent characterGhostComponent = characterGhost.GetComponent<CharacterGhostComponent> (); 
                    if (characterGhostComponent != null) {   
                        characterGhostComponent.SetDataFromCharacter (this.Character);
                    }
                }

                this.Character.Destroy ();
            }
        }
        
        if (Suspended) {
            return;
        }
        

        // A dead character gets its dying effect once: the effect is parented to the mouth bone
        // with a zeroed local pose so it follows the mouth. The idle fades out only when its
        // weight is exactly 1. The early return skips all spitting.
        if (CharacterModel.IsDead) {
            if (DyingEffect == null && DyingEffectPrefab != null) {
                Transform mouthBone = CharacterModel.mouth;
                DyingEffect =  GameObject.Instantiate(DyingEffectPrefab, mouthBone.position, mouthBone.rotation) as GameObject;
                DyingEffect.transform.parent = mouthBone;
                DyingEffect.transform.localPosition = Vector3.zero;
                DyingEffect.transform.localRotation = Quaternion.identity;
            }
            if (CharacterModel.Idling == 1.0f) {
                StopIdling();
            }
            return;
        } else if (CharacterModel.Idling == 0) {     
            StartIdling();
            CharacterModel.modelObject.animation[CharacterModel.idle.name].layer = 0;
        }

        // Queued spits are kept while spitting is disabled and play once it is enabled again.
        if (!SpittingEnabled) {
            return;
        }

        // A new attack starts only when a spit is queued, none is in flight and the previous
        // attack has fully faded (Attacking is 0). For example, three StartSpitting calls give
        // PendingSpits 3, which plays three attack animations one after another, each releasing
        // one projectile.
        if (IsSpitPending && !Spitting && CharacterModel.Attacking == 0.0f) {
            CharacterModel.Attack();
            Spitting = true;
        }
        if (AttackAnimationState == null) {
            AttackAnimationState = CharacterModel.modelObject.animation[CharacterModel.attack.name];
        }
        // SpitAnimationPosition is a normalized clip time; 0.5 would release the projectile
        // halfway through the attack clip.
        if (Spitting && AttackAnimationState.normalizedTime >= this.SpitAnimationPosition) {
            SpitObjectNow ();
            Spitting = false;
            PendingSpits--;
        }
    }

    /// <summary>
    /// Only queues a spit; the attack animation and the launch happen later in Update.
    /// </summary>
    public void StartSpitting()
    {
        ++PendingSpits;   
    }

    /// <summary>
    /// Spawns the projectile at the mouth and launches it as a ballistic throw toward a drop point.
    /// </summary>
    private void SpitObjectNow()
    {
        if (!SpittingEnabled) {
            return;
        }
        Vector3 position = CharacterModel.mouth.position;
        GameObject spitObject = GameObject.Instantiate (SpitObjectPrefab, position, Quaternion.identity) as GameObject;
        Vector3 dropPoint = GetDropPoint ();
        // A farther target gives a bigger launch speed. A drop point 10 units away gives 10 × 0.5
        // + 3 = 8. The flight time is twice the apogee time for that speed, and ThrowVelocity
        // returns the velocity that reaches the drop point in that time.
        float spitImpulseMagnitude = (dropPoint - position).magnitude * 0.5f + 3f;
        float spitImpulseDuration = PhysicsUtils.ThrowApogeumTime(spitImpulseMagnitude) * 2;
        Vector3 spitImpulse = PhysicsUtils.ThrowVelocity (position, dropPoint, spitImpulseDuration);
        // VelocityChange sets the velocity directly, without regard to the rigidbody's mass.
        spitObject.rigidbody.AddForce (spitImpulse, ForceMode.VelocityChange);
        // The projectile's collider is handed to a DisableColliderTask with an argument of 1 on
        // the global task manager.
        if (spitObject.collider != null) {
            GameRoot.Instance.TaskManager.Add (new DisableColliderTask (spitObject.collider, 1f));
        }
    }

    private Vector3 GetDropPoint()
    {
        Cell randomCell;
        // The cell chosen here must match the walkable tag mask; its centre point on the terrain
        // grid becomes the drop point.
        MovementUtils.GetRandomCell((uint)WalkableMask.tagsChange, maxRandomTries, out randomCell);
        Vector3 dropPoint;
        GameRoot.Instance.TerrainGrid.GetCellCenterPoint(randomCell, out dropPoint);

        return dropPoint;
    }

    /// <summary>
    /// Blast damage is applied with no inflictor, so LastDamageInflictor is cleared.
    /// </summary>
    private bool OnBlast (BlastSpellTargetDelegated sender, BlastSpellData spellData)
    {
        SufferDamage((int)spellData.Damage);     
        return false;
    }

    /// <summary>
    /// Haste, slow and burn share one pattern: if the model has the matching immune flag, an immune
    /// notification is shown and the effect is skipped.
    /// </summary>
    private void OnHaste(HasteSpellData hasteSpellData)
    {
        if (CharacterModel.hasteImmune)
        {
            SpawnImmuneNotification();
            return;
        }
        CharacterModel.AddHaste(hasteSpellData.HasteDuration, hasteSpellData.HasteValue);
    }

    private void OnSlow(SlowSpellData slowSpellData)
    {
        if (CharacterModel.slowImmune)
        {
            SpawnImmuneNotification();
            return;
        }
        Character.CharacterModel.AddSlow(slowSpellData.SlowDuration, slowSpellData.SlowValue);
    }
    private void OnBurn(BurnSpellData burnSpellData, IVector3 burnPosition)
    {
        if (CharacterModel.burnImmune)
        {
            SpawnImmuneNotification();
            return;
        }
        Character.CharacterModel.AddBurn(burnSpellData.DamagePerSecond, burnSpellData.IncinerationDuration, burnPosition);

    }
    private void OnReplenish(ReplenishSpellData replenishsSpellData)
    {
        // Ratios are scaled by the maximum and truncated. For example, 0.25 × 120 max health gives
        // 30. ReplenishHealth and ReplenishStamina then clamp the amounts to the remaining
        // headroom.
        int health = (int)(replenishsSpellData.HealthRatioValue * HealthStatus.MaxHealth);
        ReplenishHealth(health);
        int energy = (int)(replenishsSpellData.EnergyRatioValue * StaminaStatus.MaxStamina);
        ReplenishStamina(energy);
        Messenger.Broadcast<SpellReceivedMessage<ICharacter>>(MessangerMessage.ReplenishSpellReceived, new SpellReceivedMessage<ICharacter>(Character));
    }
    /// <summary>
    /// Growth only puts out burning; it does not restore health.
    /// </summary>
    private void OnGrowth(GrowthSpellData growthSpellData)
    {
        CharacterModel.StopBurning();
    }

    #region IStatusAI implementation
    public ICharacter LastDamageInflictor {
        get;
        protected set;
    }

    public IHealth HealthStatus {
        get {
            return Character.CharacterModel;
        }
    }

    public IStamina StaminaStatus {
        get {
            return Character.CharacterModel;
        }
    }

    public bool IsIdling {
        get {
            return this.Character.CharacterModel.Idling != 0;
        }
    }

    public void StartIdling ()
    {
        this.Character.CharacterModel.Idle();      
    }

    public void StopIdling ()
    {
        this.Character.CharacterModel.IdleFadeOut();
    }

    /// <summary>
    /// Health is reduced without clamping. A floating damage number appears at the body centre, and
    /// the model's damage sound plays if one is set.
    /// </summary>
    protected void OnSufferDamage(int damage)
    {
        HealthStatus.Health -= damage;
        IVector3 sufferDamagePositon = new Vector3Wrapper(Character.BodyCenter);
        TextNotification damageText = GameRoot.Instance.NotificationCenter.GetDamageNotification(sufferDamagePositon, damage.ToString());
        ShowHideNotificationController controller = new ShowHideNotificationController(damageText);
        ISoundInfo damageSoundInfo = this.Character.CharacterModel.DamageSoundInfo;
        if (damageSoundInfo != null) {
            GameRoot.Instance.SoundManager.PlaySound(damageSoundInfo);            
        }
        
    }

    public void SufferDamage (int damage)
    {
        // Damage without a source clears any earlier inflictor.
        LastDamageInflictor = null;
        OnSufferDamage(damage);
    }
    
    public void SufferDamage(ICharacter inflictor, int damage)
    {
        if (inflictor == null) {
            throw new ArgumentNullException("inflictor");
        }
        LastDamageInflictor = inflictor;
        OnSufferDamage(damage);
    }

    /// <summary>
    /// The position is only null-checked; otherwise this behaves like damage with no inflictor.
    /// </summary>
    public void SufferDamage(IVector3 fromPosition, int damage)
    {
        if (fromPosition == null) {
            throw new ArgumentNullException("fromPosition");
        }
        LastDamageInflictor = null;
        OnSufferDamage(damage);
    }

    public void SufferStamina(int stamina)
    {
        StaminaStatus.Stamina -= stamina;
        IVector3 sufferStaminaPosition = new Vector3Wrapper(Character.BodyCenter);
        TextNotification staminaText = GameRoot.Instance.NotificationCenter.GetExhaustationNotification(sufferStaminaPosition, stamina.ToString());
        ShowHideNotificationController controller = new ShowHideNotificationController(staminaText);
    }
    
    /// <summary>
    /// The inflictor is ignored here; stamina loss is not attributed to anyone.
    /// </summary>
    public void SufferStamina(ICharacter inflictor, int stamina)
    {
        SufferStamina(stamina);
    }
    #endregion

    #region IHealableAI implementation

    /// <summary>
    /// Clamps the amount to the remaining headroom. For example, at 90 of 100 a heal of 30 becomes
    /// 10. At full health the amount becomes 0 and the method returns without any notification.
    /// </summary>
    public void ReplenishHealth (int health)
    {
        if (HealthStatus.Health + health > HealthStatus.MaxHealth) {            
            health = (int)(HealthStatus.MaxHealth - HealthStatus.Health);
        }
        if (health == 0) {
            return;
        }
        IVector3 replenishHealthPosition = new Vector3Wrapper(Character.BodyCenter);
        TextNotification healthText = GameRoot.Instance.NotificationCenter.GetHealthNotification(replenishHealthPosition, health.ToString());
        ShowHideNotificationController controller = new ShowHideNotificationController(healthText);
        HealthStatus.Health += health;
    }

    /// <summary>
    /// Clamps like ReplenishHealth, but it has no zero check, so a notification is shown even when
    /// the clamped amount is 0.
    /// </summary>
    public void ReplenishStamina (int stamina)
    {
        if (StaminaStatus.Stamina + stamina > StaminaStatus.MaxStamina) {  
            stamina = (int)(StaminaStatus.MaxStamina - StaminaStatus.Stamina);
        }
        IVector3 replenishStaminaPosition = new Vector3Wrapper(Character.BodyCenter);
        TextNotification staminaText = GameRoot.Instance.NotificationCenter.GetStaminaNotification(replenishStaminaPosition, stamina.ToString());
        ShowHideNotificationController controller = new ShowHideNotificationController(staminaText);
        StaminaStatus.Stamina += stamina;
    }

    #endregion

    #region implemented abstract members of Destroyable
    /// <summary>
    /// Setting Behavior to null goes through the setter, so the current behavior is ended and
    /// BehaviorChanged fires.
    /// </summary>
    protected override void OnDestroy ()
    {
        this.Behavior = null;
    }
    #endregion


    /// <summary>
    /// Shows the immune text at the body centre when a spell's effect is blocked.
    /// </summary>
    private void SpawnImmuneNotification()
    {
        IVector3 immunePosition = new Vector3Wrapper(Character.BodyCenter);
        ShowHideNotificationObject immuneObject = GameRoot.Instance.NotificationCenter.GetImmuneNotification(immunePosition);
        ShowHideNotificationController controller = new ShowHideNotificationController(immuneObject);
    }
}
