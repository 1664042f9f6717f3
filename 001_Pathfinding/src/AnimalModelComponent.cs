/*
 * Holds an animal's tuning data and live state in one Unity component: health, stamina, growth,
 * status effects, animation layers, ground contact and sounds. Awake builds the animation states,
 * status flags and starting stats. Character must be assigned before Start, which applies the
 * initial growth, notifications and group effect. Each Update advances lifetime, effect timers,
 * stamina drain, notifications and random sounds, then blends the walk and run clips from the
 * smoothed locomotion speed. Collision callbacks collect contacts that FixedUpdate turns into
 * IsOnGround and FloorNormal, and LateUpdate applies the growth scale; many getters scale by
 * GetGrowthScale or by upgrade values.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One component implements the locomotion, health, nutrition, stamina, growth and destruction
/// interfaces, so all of them share the same health, stamina and growthRatio fields.
/// </summary>
public class AnimalModelComponent : BaseDestroyableMonoBehaviour,
    ILocomotionData,
    IHealth,
    INutrition,
    IStamina,
    IGrowable,
    IDestroyed
{
    /// <summary>
    /// Awake replaces this with the text looked up for characterDisplayNameKey when that key is not
    /// empty.
    /// </summary>
    public string characterDisplayName = "-undefined-";

    /// <summary>
    /// When empty, characterDisplayName is kept as set in the inspector.
    /// </summary>
    public string characterDisplayNameKey = String.Empty;

    public CharacterType characterType;

    public Collider characterCollider;

    /// <summary>
    /// Falls back to the model transform in Awake; LateUpdate overwrites its localScale with the
    /// uniform growth scale every frame.
    /// </summary>
    public Transform scaleTransform;

    /// <summary>
    /// Falls back to this component's own GameObject in Awake; its Animation component drives every
    /// clip below.
    /// </summary>
    public GameObject modelObject;

    /// <summary>
    /// Stays disabled at weight 0 unless no stand clip is assigned, in which case Awake enables it
    /// at full weight as the base layer.
    /// </summary>
    public AnimationClip pose;

    public AnimationClip idle;

    /// <summary>
    /// Played additively at speed 0, so it never advances by itself; LateUpdate scrubs it to
    /// growthRatio.
    /// </summary>
    public AnimationClip growth;

    public AnimationClip eat;

    public AnimationClip walk;

    public AnimationClip run;

    public AnimationClip attack;

    public AnimationClip die;

    public AnimationClip stand;

    public AnimationClip build;

    public AnimationClip special;

    /// <summary>
    /// Chooses Loop or ClampForever for the idle clip; with ClampForever it holds its last frame
    /// until faded out.
    /// </summary>
    public bool loopIdle;

    /// <summary>
    /// When set, Update drives Health to 0 once CurrentLifeTime reaches lifeTime.
    /// </summary>
    public bool hasLifeTime;

    public GameObject deathGhostPrefab;

    /// <summary>
    /// Copied to MaxNutrition in Awake; nutrition is not stored separately but read as MaxNutrition
    /// times growthRatio.
    /// </summary>
    public float maxNutrition = 10f;

    /// <summary>
    /// Growth scale at growthRatio 0; scale rises linearly to 1 at ratio 1.
    /// </summary>
    public float minScale = .5f;

    /// <summary>
    /// Applied through SetGrowthRatio in Start, which also resizes the collider and mass.
    /// </summary>
    public float initialGrowthRatio = 1f;

    /// <summary>
    /// Serves both as the starting maximum (copied to MaxHealth in Awake) and as the backing store
    /// of the Health property.
    /// </summary>
    public float health = 100f;

    /// <summary>
    /// Wounded notification shows when Health is at or below MaxHealth times this; with 100 max
    /// health and .5 that is 50 or less.
    /// </summary>
    public float isHealthyNotificationHealthRatio = .5f;

    /// <summary>
    /// IsInNeedForRecovery turns true at or below MaxHealth times this, e.g. 20 of 100.
    /// </summary>
    public float needRecoveryHealthRatio = .2f;

    /// <summary>
    /// Like health, this is the starting base maximum and also the backing store of the Stamina
    /// property.
    /// </summary>
    public float stamina = 100f;

    /// <summary>
    /// IsInNeedForRest turns true at or below MaxStamina times this, e.g. 50 of 100.
    /// </summary>
    public float exhaustationAlertRatio = .5f;

    public float lifeTime = 10f;

    /// <summary>
    /// Notifications are only requested in Start when this transform is assigned.
    /// </summary>
    public Transform notificationPosition;

    public bool usesDangerNotification;

    //This is interval for play Danger voice
    public float dangerNotificationInterval = 1f;

    public bool usesExhaustedNotification;

    public bool usesWoundedNotification;

    public bool usesAdultNotification;

    public int space = 1;

    public float herbivorousWanderTime = 6f;

    public float herbivorousFoodDirectionTime = 3f;

    public Transform mouth;

    /// <summary>
    /// Scaled by the growth scale in EatDistance, so young animals must come closer to eat.
    /// </summary>
    public float eatDistance = 1f;

    public float eatAngle = 5f;

    public float collectDistance = 2f;

    public float collectAngle = 2f;

    /// <summary>
    /// Awake removes duplicate entries from this array.
    /// </summary>
    public CollectibleType[] foodTypes;

    public float eatNormalizedPosition;

    public GameObject collectPrefab;

    /// <summary>
    /// Multiplied by the first SuperThrow value when that upgrade is active.
    /// </summary>
    public float throwRange = 10f;

    public Transform attackObjectSpawnTransform;

    public GameObject attackObjectPrefab;

    /// <summary>
    /// Replaces attackObjectPrefab while the StrongShot upgrade is active.
    /// </summary>
    public GameObject attackObjectStrongPrefab;

    public float attackAngle = 10f;

    public float attackDistance = 1f;

    public int attackDamage = 2;

    /// <summary>
    /// Reduced by the CheapShot upgrade and truncated to an integer in AttackStaminaUsage.
    /// </summary>
    public int attackStaminaUsage = 5;

    /// <summary>
    /// MultiShot adds its first value, truncated, to this count.
    /// </summary>
    public int attackObjectsSimultaneousCount = 1;

    public float timeToAttack;

    /// <summary>
    /// Makes the attack clip additive over movement, lets CanMove ignore attack weight and lets
    /// ReadyToAttack skip the target-reached check.
    /// </summary>
    public bool attackWhenRunning;

    public bool canAttackWhenExhausted = true;

    public bool isAttackRanged;

    public SoundInfoDataCollection attackSoundInfoDataCollection;

    public float specialDelay = 5f;

    public SoundInfoDataCollection specialSoundInfoDataCollection;

    public float sightDistance = 5f;

    /// <summary>
    /// Replaced outright by the SixthSense value when that upgrade is active.
    /// </summary>
    public float sightAngle = 180f;

    public bool sightIsArc = true;

    public LayerMask sightOcclusionLayerMask;

    public float preysMemoryDuration = 3f;

    public float threatsMemoryDuration = 3f;

    public float collectiblesMemoryDuration = 3f;

    public MovementType movementType = MovementType.Walking;

    public float walkSpeed = 2f;

    public float runSpeed = 3f;

    /// <summary>
    /// Ground distance one walk cycle covers at full scale; Update divides it by the clip length to
    /// find the playback rate that matches walkSpeed.
    /// </summary>
    public float walkCycleDistance;

    public float walkAnimationSpeedMultiplier = 1f;

    public float runCycleDistance;

    public float runAnimationSpeedMultiplier = 1f;

    /// <summary>
    /// While set, StaminaUpdate subtracts the frame's elapsed seconds from Stamina every frame, one
    /// point per second.
    /// </summary>
    public bool exhaustStaminaWhenMoving = true;

    public bool exhaustedModifySpeed = true;

    /// <summary>
    /// Applied to movement speed only when exhaustedModifySpeed is set and Stamina has reached
    /// zero.
    /// </summary>
    public float whenExhaustedSpeedMultliplier = .5f;

    public bool exhaustedModifyConstrutionSpeed = true;

    public float whenExhaustedConstrutionSpeedMultliplier = .5f;

    /// <summary>
    /// Multiplied by the growth scale each time the smell value is read.
    /// </summary>
    public float generatesSmell = 1f;

    /// <summary>
    /// This can not be affected by stupidity of Animal.
    /// </summary>
    public bool fearless;

    public bool onSufferAddInflictorToThreats = true;

    public bool onSufferAddInflictorToPreys;

    public float criticalStrikeProbability;

    public int criticalStrikeDamage = 9999;

    public Transform soundSource;

    public SoundInfoDataCollection randomSoundInfoDataCollection;
    /// <summary>
    /// Countdown to the next random sound; it starts at zero, so the first one plays on the first
    /// Update that finds a random sound.
    /// </summary>
    private float currentRandomSoundTime;

    public float randomSoundLatency = 10f;

    /// <summary>
    /// Passed with randomSoundLatency to MathUtils.RandomDeviation to pick each new countdown.
    /// </summary>
    public float randomSoundLatencyDeviation = .3f;

    public SoundInfoDataCollection deathSoundInfoDataCollection;

    public SoundInfoDataCollection damageSoundInfoDataCollection;

    public SoundInfoDataCollection characterOrderedSoundInfoDataCollection;

    public SoundInfoDataCollection characterSelectedSoundInfoDataCollection;

    public SoundInfoDataCollection eatFruitSoundInfoDataCollection;

    public SoundInfoDataCollection fallingScreamSoundInfoDataCollection;
    public float fallingScreamTriggerSpeed = 6f;

    public WebSkillData webSkill;

    public GameObject groupMemberEffectPrefab;

    #region Locomotion Data ======================================================================

    public string ___LOCOMOTION_DATA___ = "____________________";

    /// <summary>
    /// Captured from the sphere or capsule center on the first growth change and multiplied by the
    /// growth scale afterwards.
    /// </summary>
    private Vector3 referenceCenter = Vector3.zero;

    public float maxAngularSpeed = 180f;

    public float angleError = 1f;

    public float targetDistanceError = .05f;

    public float waypointDistanceError = .5f;

    public LayerMask sensingLayers;

    public float sensingRadius = 1f;

    public float sensingInterval = .2f;

    /// <summary>
    /// Serialized but hidden in the inspector; PathfindingTags exposes its tagsChange value as a
    /// uint.
    /// </summary>
    [SerializeField, HideInInspector]
    public Pathfinding.TagMask traversableTags;

    public float slowdownDistance = 2f;

    /// <summary>
    /// Multiplies slowdownDistance while exhausted and exhaustedModifySpeed is set; 2 times .25
    /// gives .5.
    /// </summary>
    public float exhaustedSlowdownDistanceRatio = .25f;

    #endregion Locomotion Data ======================================================================

    public event EventHandler<ValueChangedEventArgs<float>> StaminaChanged;

    public event EventHandler<ValueChangedEventArgs<bool>> IsExhaustedChanged;

    public event EventHandler<ValueChangedEventArgs<float>> MaxStaminaChanged;

    /// <summary>
    /// Handlers may replace the proposed value through the args; the replacement is stored as
    /// given.
    /// </summary>
    public event EventHandler<ValueChangingEventArgs<float>> StaminaChanging;

    public event EventHandler<ValueChangedEventArgs<float>> HealthChanged;

    public event EventHandler<ValueChangedEventArgs<bool>> IsHealthyChanged;

    public event EventHandler<ValueChangedEventArgs<float>> MaxHealthChanged;

    /// <summary>
    /// Same replacement rule as StaminaChanging, but skipped entirely while
    /// SuppressHealthChangeCallbacks is held.
    /// </summary>
    public event EventHandler<ValueChangingEventArgs<float>> HealthChanging;

    /// <summary>
    /// Raised on every SetGrowthRatio call, even if the ratio did not change.
    /// </summary>
    public event EventHandler<ValueChangedEventArgs<float>> GrowthChanged;

    #region Model Component Data =================================================================

    public Collider CharacterCollider { get { return characterCollider; } }

    /// <summary>
    /// Accumulated from Update's delta time; compared against lifeTime only when hasLifeTime is
    /// set.
    /// </summary>
    public float CurrentLifeTime { get; set; }

    public int Space { get { return space; } }

    public CollectibleType[] FoodTypes { get { return foodTypes; } }

    public float HerbivorousWanderTime { get { return herbivorousWanderTime; } }

    public float HerbivorousFoodDirectionTime { get { return herbivorousFoodDirectionTime; } }

    /// <summary>
    /// With eatDistance 1 and a growth scale of .75 this returns .75.
    /// </summary>
    public float EatDistance { get { return eatDistance * GetGrowthScale(); } }

    public float EatAngle { get { return eatAngle; } }

    public float EatNormalizedPosition { get { return eatNormalizedPosition; } }

    public float CollectDistance { get { return collectDistance * GetGrowthScale(); } }

    public float CollectAngle { get { return collectAngle; } }

    public GameObject CollectPrefab { get { return collectPrefab; } }

    public float ThrowRange
    {
        get { 
            // Upgrade references stay null for character types outside characterTypesForUpgrades,
            // so those always get the base range.
            return SuperThrowUpgrade != null && SuperThrowUpgrade.IsUpgraded ? throwRange * SuperThrowUpgradeData.values[0] : throwRange;
        }
    }

    public float AttackAngle { get { return attackAngle; } }

    public float AttackDistance { get { return attackDistance; } }

    public int AttackDamage
    {
        get { 
            // Damage grows by the upgrade's fraction and is truncated: 2 with .5 gives 3, but 2
            // with .4 gives 2.8 and so 2.
            return StrongShotUpgrade != null && StrongShotUpgrade.IsUpgraded ? (int)(attackDamage * (1f + StrongShotUpgradeData.values[0])) : attackDamage;
        }
    }

    public int AttackStaminaUsage
    {
        get
        {
            // Cost shrinks by the upgrade's fraction and is truncated: 5 with .2 gives 4, while 5
            // with .1 gives 4.5 and so 4.
            return CheapShotUpgrade != null && CheapShotUpgrade.IsUpgraded ? (int)((1f - CheapShotUpgradeData.values[0])* attackStaminaUsage) : attackStaminaUsage;
        }
    }

    public Transform AttackObjectSpawnTransform { get { return attackObjectSpawnTransform; } }

    public GameObject AttackObjectPrefab
    {
        get { 
            return StrongShotUpgrade != null && StrongShotUpgrade.IsUpgraded ? attackObjectStrongPrefab : attackObjectPrefab;
        }
    }

    public int AttackObjectsSimultaneousCount
    {
        get {
            // The upgrade value is truncated before adding, so 1 with 1.0 gives 2 projectiles.
            return MultiShotUpgrade != null && MultiShotUpgrade.IsUpgraded ? attackObjectsSimultaneousCount + (int)MultiShotUpgradeData.values[0] : attackObjectsSimultaneousCount;
        }
    }
    
    public float TimeToAttack { get { return timeToAttack; } }

    public bool AttackWhenRunning { get { return attackWhenRunning; } }

    public bool CanAttackWhenExhausted { get { return canAttackWhenExhausted; } }

    public bool IsAttackRanged { get { return isAttackRanged; } }

    public ISoundInfo AttackSoundInfo
    {
        // Each read calls GetRandomSoundInfo again, so a null check and a later PlaySound on this
        // property make two separate picks.
        get { return attackSoundInfoDataCollection.GetRandomSoundInfo(SoundSourcePosition); }
    }

    public float SpecialDelay
    {
        get { return specialDelay; }
    }

    public ISoundInfo SpecialSoundInfo
    {
        get { return specialSoundInfoDataCollection.GetRandomSoundInfo(SoundSourcePosition); }
    }

    public float SightDistance { 
        // While blinded, range shrinks by BlindValue but is floored at float.Epsilon so it never
        // reaches zero; 5 with .4 gives 2, and 5 with 0 gives Epsilon.
        get { return IsBlinded.Value ? Mathf.Max(sightDistance * BlindValue, float.Epsilon) : sightDistance; }
    }

    public float SightAngle
    {
        get { return SixthSenseUpgrade != null && SixthSenseUpgrade.IsUpgraded ? SixthSenseUpgradeData.values[0] : sightAngle; }
    }

    public bool SightIsArc { get { return sightIsArc; } }

    public LayerMask SightOcclusionLayerMask { get { return sightOcclusionLayerMask; } }

    public float PreysMemoryDuration { get { return preysMemoryDuration; } }

    public float ThreatsMemoryDuration { get { return threatsMemoryDuration; } }

    public float CollectiblesMemoryDuration { get { return collectiblesMemoryDuration; } }

    public bool Fearless { get { return fearless; } }

    public bool OnSufferAddInflictorToThreats { get { return onSufferAddInflictorToThreats; } }

    public bool OnSufferAddInflictorToPreys { get { return onSufferAddInflictorToPreys; } }

    public float CriticalStrikeProbability { get { return criticalStrikeProbability; } }

    public int CriticalStrikeDamage { get { return criticalStrikeDamage; } }

    /// <summary>
    /// Set in Awake to follow soundSource when assigned, otherwise the model transform; every sound
    /// property uses it.
    /// </summary>
    private IVector3 SoundSourcePosition { get; set; }

    public ISoundInfo RandomSoundInfo { get { return randomSoundInfoDataCollection.GetRandomSoundInfo(SoundSourcePosition); } }

    public ISoundInfo DeathSoundInfo { get { return deathSoundInfoDataCollection.GetRandomSoundInfo(SoundSourcePosition); } }

    public ISoundInfo DamageSoundInfo { get { return damageSoundInfoDataCollection.GetRandomSoundInfo(SoundSourcePosition); } }

    public ISoundInfo CharacterOrderedSoundInfo { get { return characterOrderedSoundInfoDataCollection.GetRandomSoundInfo(SoundSourcePosition); } }

    public ISoundInfo CharacterSelectedSoundInfo { get { return characterSelectedSoundInfoDataCollection.GetRandomSoundInfo(SoundSourcePosition); } }

    public ISoundInfo EatFruitSoundInfo { get { return eatFruitSoundInfoDataCollection.GetRandomSoundInfo(SoundSourcePosition); } }

    public ISoundInfo FallingScreamSoundInfo { get { return fallingScreamSoundInfoDataCollection.GetRandomSoundInfo(SoundSourcePosition); } }
    public float FallingScreamTriggerSpeed { get { return fallingScreamTriggerSpeed; } }

    public MovementType MovementType { get; set; }

    #endregion Model Component Data ===============================================================

    #region Locomotion Model Data =================================================================

    /// <summary>
    /// The thickness measured in Awake at unit scale, multiplied by the current growth scale.
    /// </summary>
    public float ColliderThickness { get { return baseColliderThickness * GetGrowthScale(); } }

    /// <summary>
    /// The character collider's rigidbody, assigned in Awake; its mass is rescaled by growth.
    /// </summary>
    public Rigidbody Body { get; protected set; }

    public float MaxSpeed
    {
        get {
            // Combines haste, slow and exhaustion; see GetSpeedMultiplierForMovement.
            float speedMultiplier = GetSpeedMultiplierForMovement();
            // Walking at 2 with growth scale .75 and multiplier 1.5 returns 2.25.
            if (MovementType == global::MovementType.Walking) return walkSpeed * GetGrowthScale() * speedMultiplier;
            if (MovementType == global::MovementType.Running) return runSpeed * GetGrowthScale() * speedMultiplier;
            // Crawling uses the walk speed.
            if (MovementType == global::MovementType.Crawling) return walkSpeed * GetGrowthScale() * speedMultiplier;
            // Any MovementType outside the three handled above throws.
            throw new GameException("Unrecognized MovementType");
        }
    }

    public float MaxAngularSpeed { get { return maxAngularSpeed; } protected set { maxAngularSpeed = value; } }

    public float AngleError { get { return angleError; } protected set { angleError = value; } }

    public float TargetDistanceError { get { return targetDistanceError; } protected set { targetDistanceError = value; } }

    public float WaypointDistanceError { get { return waypointDistanceError; } protected set { waypointDistanceError = value; } }

    public bool IsSensing { get; set; }

    public LayerMask SensingLayers { get { return sensingLayers; } protected set { sensingLayers = value; } }

    public float SensingRadius { get { return sensingRadius * GetGrowthScale(); } protected set { sensingRadius = value; } }

    public float SensingInterval { get { return sensingInterval; } protected set { sensingInterval = value; } }

    public float SlowdownDistance
    {
        // Exhaustion shortens the slowdown distance by exhaustedSlowdownDistanceRatio.
        get { return slowdownDistance * ((exhaustedModifySpeed && IsExhausted) ? exhaustedSlowdownDistanceRatio : 1f); }
    }

    public bool CanMove
    {
        get {
            // When attacking while running is not allowed, any non-zero attack clip weight blocks
            // movement.
            if (!AttackWhenRunning && Attacking != 0f) return false;
            // The activity getters are clip weights, so movement stays blocked until each eat,
            // idle, die or special clip has faded fully to zero, and also while airborne.
            return Eating == 0 &&
                   Idling == 0 &&
                   Dying == 0 &&
                   Specialing == 0 &&
                   IsOnGround;
        }
    }

    public Vector3 FloorNormal { get; protected set; }

    public bool IsOnGround { get; protected set; }

    /// <summary>
    /// Colliders touched with an upward-facing contact since the last FixedUpdate; filled by
    /// collision callbacks and cleared in FixedUpdate.
    /// </summary>
    private List<Collider> floorColliders = new List<Collider>();

    /// <summary>
    /// Every collision reported since the last FixedUpdate; FixedUpdate picks the nearest contact
    /// for FloorNormal and then empties it.
    /// </summary>
    public List<ICollision> CollisionInfoCollection { get; set; }

    /// <summary>
    /// Assigned from outside; Update reads its speeds for animation blending and ReadyToAttack
    /// reads targetReached.
    /// </summary>
    public LocomotionResult LocomotionResult { get; set; }

    public uint PathfindingTags { get { return (uint)traversableTags.tagsChange; } }

    /// <summary>
    /// Set in Awake to SeparationPredicateFunc and cleared on destroy.
    /// </summary>
    public Func<Collider, bool> SeparateFromBodyPredicate { get; set; }

    /// <summary>
    /// Length of the collider bounds' diagonal, recomputed on each growth change.
    /// </summary>
    public float Size { get; protected set; }

    #endregion

    #region AnimalModel Data =====================================================================

    /// <summary>
    /// True unless exhausted, or when exhaustion is allowed for attacks.
    /// </summary>
    public bool CanAttackEnemies { get { return !IsExhausted || CanAttackWhenExhausted; } }

    public bool ReadyToAttack
    {
        get
        {
            bool result = true;
            // The non-short-circuit & evaluates both weights; both attack and special clips must
            // be fully faded out.
            result &= Attacking == 0 & Specialing == 0;
            // Unless attacking while running is allowed, the locomotion target must also have been
            // reached.
            if (!AttackWhenRunning)
                if (!LocomotionResult.targetReached)
                    result = false;
            return result;
        }
    }

    /// <summary>
    /// Only these types get upgrade references and the upgrade listener; for all others the upgrade
    /// properties stay null and getters return base values.
    /// </summary>
    protected static CharacterType[] characterTypesForUpgrades = new CharacterType[] {  CharacterType.MimsWorker,
                                                                                        CharacterType.MimsGuardian,
                                                                                        CharacterType.MimsCaptain,
                                                                                        CharacterType.MimsFantom,
                                                                                        CharacterType.MimsFarmer,
                                                                                        CharacterType.MimsOfficer,
                                                                                        CharacterType.MimsShaman };

    #endregion Animal Model Data ==================================================================

    public IValueObject<bool> ModelEnabled { get { return modelEnabled; } }

    /// <summary>
    /// Each list holds one entry per applied effect; entries count down independently and the
    /// strongest active one sets the value.
    /// </summary>
    private List<HasteData> hasteDataList = new List<HasteData>();

    private List<SlowData> slowDataList = new List<SlowData>();

    private List<BurningData> burningDataList = new List<BurningData>();

    private List<BlindData> blindDataList = new List<BlindData>();

    /// <summary>
    /// Velocity state that Mathf.SmoothDamp carries between frames for the speed blend.
    /// </summary>
    private float speedChangeSpeed;

    private float lastSpeed;

    /// <summary>
    /// Velocity state for Mathf.SmoothDampAngle on angular speed.
    /// </summary>
    private float angleSpeedChangeSpeed;

    private float lastAngleSpeed;

    /// <summary>
    /// Growth from 0 to 1 at full size; SetGrowthRatio stores it unclamped, while ChangeNutritionBy
    /// clamps before passing it.
    /// </summary>
    private float growthRatio = 1f;

    /// <summary>
    /// The reference sizes stay zero until the first growth change, which captures the unscaled
    /// collider values before scaling them.
    /// </summary>
    private float referenceMass;

    private float referenceRadius;

    private float referenceHeight;

    /// <summary>
    /// Collider thickness measured in Awake before any growth scaling.
    /// </summary>
    private float baseColliderThickness;

    /// <summary>
    /// Rigidbody mass read in Awake, the base for mass scaling by growth.
    /// </summary>
    private float baseMass;

    private AnimationsController AnimationsController { get; set; }

    private GameObject ModelObjectGameObject { get; set; }

    private Transform ModelObjectTransform { get; set; }

    private Animation ModelObjectAnimation { get; set; }

    private AnimationState poseAnim;

    private AnimationState idleAnim;

    private AnimationState growthAnim;

    private AnimationState eatAnim;

    private AnimationState walkAnim;

    private AnimationState runAnim;

    private AnimationState attackAnim;

    private AnimationState dieAnim;

    private AnimationState standAnim;

    private AnimationState buildAnim;

    private AnimationState specialAnim;

    private ShowHideNotificationObject ExhaustedNotification { get; set; }

    private ShowHideNotificationObject WoundedNotification { get; set; }

    private ShowHideNotificationObject AdultNotification { get; set; }

    private GameObject CurrentGroupMemberEffect { get; set; }
    /// <summary>
    /// Set to specialDelay by Special and reduced every Update; it may go negative, which still
    /// counts as ready.
    /// </summary>
    private float SpecialDelayTimeLeft { get; set; }

    /// <summary>
    /// Each upgrade state and its data are looked up together in InitialiseTechnologyData, or stay
    /// null.
    /// </summary>
    private UpgradeTimeBasedProgressState SuperThrowUpgrade { get; set; }

    private TechnologyData SuperThrowUpgradeData { get; set; }

    private UpgradeTimeBasedProgressState PositiveHumorUpgrade { get; set; }

    private TechnologyData PositiveHumorUpgradeData { get; set; }

    private UpgradeTimeBasedProgressState SixthSenseUpgrade { get; set; }

    private TechnologyData SixthSenseUpgradeData { get; set; }

    private UpgradeTimeBasedProgressState CheapShotUpgrade { get; set; }

    private TechnologyData CheapShotUpgradeData { get; set; }

    private UpgradeTimeBasedProgressState MultiShotUpgrade { get; set; }

    private TechnologyData MultiShotUpgradeData { get; set; }

    private UpgradeTimeBasedProgressState StrongShotUpgrade { get; set; }

    private TechnologyData StrongShotUpgradeData { get; set; }

    public bool IsSpecialReady()
    {
        // A special cannot start while a special or attack clip still has weight.
        if (Specialing != 0f || Attacking != 0f) return false;
        return SpecialDelayTimeLeft <= 0f;
    }

    #region Status Effects ========================================================================

    public bool dezintegrateImmune;

    #region Haste Effect ==========================================================================

    public bool hasteImmune;

    public GameObject hasteEffectPrefab;

    private GameObject CurrentHasteEffect { get; set; }

    /// <summary>
    /// Value of the strongest active haste entry; reset to 0 when haste ends.
    /// </summary>
    public float HasteValue { get; protected set; }

    public IValueObject<bool> IsHasted { get { return isHasted; } }

    /// <summary>
    /// Changed only through SetByPassReadOnly in UpdateHasteSpell; its handler keeps the visual
    /// effect in step.
    /// </summary>
    private ValueObject<bool> isHasted;

    private void IsHasted_ValueChanged(object sender, ValueChangedEventArgs<bool> args)
    {
        // Clearing the value keeps an expired haste out of any later reading of HasteValue.
        if (!args.Value)
        {
            HasteValue = 0f;            
        }
        UpdateSpellInfluencedData();
    }

    public void AddHaste(float duration, float value)
    {
        // Entries are not summed: only the largest value applies, and IsHasted turns on at the
        // next UpdateHasteSpell.
        hasteDataList.Add(new HasteData(duration, value));
    }

    private void UpdateHasteSpell(float dTime)
    {
        if (hasteDataList.Count <= 0) return;

        // Iterating backwards lets RemoveAt drop expired entries without skipping the next one.
        for (int i = hasteDataList.Count - 1; i >= 0; i--)
        {
            hasteDataList[i].TimeLeft -= dTime;
            if (hasteDataList[i].TimeLeft <= 0f) hasteDataList.RemoveAt(i);
        }

        if (hasteDataList.Count > 0)
        {
            // Picks the entry with the largest Value; with .5 for 2 s and .3 for 5 s, HasteValue
            // is .5 for 2 s and then .3 until 5 s.
            HasteValue = hasteDataList.Max(x => x.Value).Value;
            isHasted.SetByPassReadOnly(true);
        }       
        else
        {
            // The list only becomes empty in this pass, so the flag is cleared before the early
            // return applies on later frames.
            isHasted.SetByPassReadOnly(false);
        }
    }
    #endregion Haste Effect =======================================================================

    public bool slowImmune;

    #region Slow Effect ===========================================================================

    public GameObject slowEffectPrefab;

    private GameObject CurrentSlowEffect { get; set; }

    /// <summary>
    /// Value of the weakest active slow entry; subtracted from the speed multiplier only while
    /// IsSlowed, and reset to 1 when slowing ends.
    /// </summary>
    public float SlowValue { get; protected set; }

    public IValueObject<bool> IsSlowed { get { return isSlowed; } }

    private ValueObject<bool> isSlowed;

    private void IsSlowed_ValueChanged(object sender, ValueChangedEventArgs<bool> args)
    {
        if (!args.Value)
        {
            SlowValue = 1f;
        }
        UpdateSpellInfluencedData();
    }

    public void AddSlow(float duration, float value)
    {
        slowDataList.Add(new SlowData(duration, value));
    }

    private void UpdateSlowSpell(float dTime)
    {
        if (slowDataList.Count <= 0) return;

        for (int i = slowDataList.Count - 1; i >= 0; i--)
        {
            slowDataList[i].TimeLeft -= dTime;
            if (slowDataList[i].TimeLeft <= 0f) slowDataList.RemoveAt(i);
        }

        if (slowDataList.Count > 0)
        {
            // The entry with the smallest Value is chosen; with .2 and .4 active, .2 is
            // subtracted.
            SlowValue = slowDataList.Min(x => x.Value).Value;
            isSlowed.SetByPassReadOnly(true);
        }
        else
        {
            isSlowed.SetByPassReadOnly(false);
        }
    }

    #endregion Slow Effect ========================================================================

    public bool burnImmune;

    #region Burning Effect ========================================================================

    public GameObject burnEffectPrefab;
    /// <summary>
    /// The spawned burn visual, parented to the model.
    /// </summary>
    private GameObject BurnEffect { get; set; }

    public IValueObject<bool> IsBurning { get { return isBurning; } }

    private ValueObject<bool> isBurning;

    private void IsBurning_ValueChanged(object sender, ValueChangedEventArgs<bool> args)
    {
        // Spawns the visual only when burning turns on, a prefab exists and none is showing.
        if (args.Value && burnEffectPrefab != null && BurnEffect == null)
        {
            Transform modelTransform = ModelObjectTransform;
            BurnEffect = Instantiate(burnEffectPrefab, modelTransform.position, modelTransform.rotation) as GameObject;
            BurnEffect.transform.parent = modelTransform;
        }
        else if (BurnEffect != null)
        {
            ObjectUtils.Destroy(BurnEffect);
        }
    }

    public void StopBurning()
    {
        // Zeroing remaining time makes the next UpdateBurningSpell remove these entries; that pass
        // can still deal the whole seconds elapsed since each entry's last tick.
        foreach (BurningData burningData in burningDataList)
        {
            burningData.BurningTimeLeft = 0f;
        }
    }

    public void AddBurn(float damagePerSecond, float incinerationDuration, IVector3 burningPosition)
    {
        // The last-damage mark starts up to one second above the remaining time, so the first tick
        // comes after 1 minus the random value seconds, between 0 and 1.
        BurningData burningData = new BurningData(damagePerSecond, incinerationDuration, incinerationDuration + UnityEngine.Random.value);
        burningDataList.Add(burningData);

        // Set at once so the visual and IsBurning appear immediately, not on the next update.
        isBurning.SetByPassReadOnly(true);

        if (burningPosition == null)
        {
            // Without a given source, the threat is a point behind the animal that stays available
            // while the character exists and still burns.
            burningPosition = new Vector3Delegated(){
                IsAvailableFunc = () => !Character.IsDestroyed && IsBurning.Value,
                GetVector3Func = () => Character.Position - Character.Forward // Position behind the animal
            };
        }

        if (!Character.CharacterModel.Fearless)
        {
            ISensesAI sensesAI = Character.AgentAI as ISensesAI;
            if (sensesAI != null)
            {
                // Fearful animals with a senses AI remember the burn as a threat for the burn's
                // full duration.
                var memoryUnit = sensesAI.ThreatsMemory.AddPosition(burningPosition, true);
                memoryUnit.BaseLifetime = burningData.BurningTimeLeft;
                memoryUnit.Lifetime = burningData.BurningTimeLeft;
            }
        }
    }

    private void UpdateBurningSpell(float dTime)
    {
        if (burningDataList.Count <= 0) return;

        for (int i = burningDataList.Count - 1; i >= 0; i--)
        {
            burningDataList[i].BurningTimeLeft -= dTime;

            // Seconds since the last damage tick, as both marks count down; e.g. a mark of 5.4 and
            // 3.1 left gives 2.3.
            float delta = burningDataList[i].BurningLastDamageTime - burningDataList[i].BurningTimeLeft;
            if (delta >= 1f)
            {
                float damage = 0;
                // Adds one DamagePerSecond per whole second: with 3 per second and 2.3 elapsed
                // this deals 6 and leaves .3. A delta of exactly 1.0 passes the outer check but
                // not this loop, so no damage is added that frame.
                while (delta > 1f)
                {
                    delta -= 1f;
                    damage += burningDataList[i].DamagePerSecond;
                }

                IStatusAI statusAI = Character.AgentAI as IStatusAI;
                if (statusAI != null)
                {
                    // Damage is truncated to an integer, so 2.5 per second deals 2; it only
                    // applies when the AI implements IStatusAI.
                    statusAI.SufferDamage((int)damage);
                }

                // Keeps the leftover fraction so partial seconds carry into the next tick.
                burningDataList[i].BurningLastDamageTime = burningDataList[i].BurningTimeLeft + delta;
            }

            // Removal comes after the damage step, so an expiring entry still deals its last whole
            // seconds.
            if (burningDataList[i].BurningTimeLeft <= 0f) burningDataList.RemoveAt(i);
        }

        if (burningDataList.Count > 0)
        {
            isBurning.SetByPassReadOnly(true);
        }
        else
        {
            isBurning.SetByPassReadOnly(false);
        }
    }
    #endregion Burning Effect =====================================================================

    public bool blindImmune;

    #region Blind Effect ===========================================================================

    public GameObject blindEffectPrefab;

    private GameObject CurrentBlindEffect { get; set; }

    /// <summary>
    /// Value of the weakest active blind entry, multiplied into SightDistance; reset to 1 when
    /// blindness ends.
    /// </summary>
    private float BlindValue { get; set; }

    public IValueObject<bool> IsBlinded { get { return isBlinded; } }

    private ValueObject<bool> isBlinded;

    private void IsBlinded_ValueChanged(object sender, ValueChangedEventArgs<bool> args)
    {
        if (!args.Value)
        {
            BlindValue = 1f;
        }
        UpdateSpellInfluencedData();
    }

    public void AddBlind(float duration, float value)
    {
        blindDataList.Add(new BlindData(duration, value));
    }

    private void UpdateBlindSpell(float dTime)
    {
        if (blindDataList.Count <= 0) return;

        for (int i = blindDataList.Count - 1; i >= 0; i--)
        {
            blindDataList[i].TimeLeft -= dTime;
            if (blindDataList[i].TimeLeft <= 0f) blindDataList.RemoveAt(i);
        }

        if (blindDataList.Count > 0)
        {
            // The entry with the smallest Value sets the sight factor.
            BlindValue = blindDataList.Min(x => x.Value).Value;
            isBlinded.SetByPassReadOnly(true);
        }
        else
        {
            isBlinded.SetByPassReadOnly(false);
        }
    }
    #endregion Blind Effect =======================================================================

    #endregion Status Effects =====================================================================

    #region Unit ----------------------------------------------------------------------------------

    public AnimalModelComponent()
    {
    }

    /// <summary>
    /// Settable once; a second assignment throws. Start throws if it is still null, so it must be
    /// assigned between Awake and Start.
    /// </summary>
    public ICharacter Character 
    { 
        get { return character; } 
        set 
        {
            if (character != null) throw new GameException("character can be set only once");
            character = value;
        } 
    }

    private ICharacter character;

    /// <summary>
    /// This should be used only when Unit position or state to needs to be changed locking this GO.
    /// </summary>
    bool whenEnabledIsKinematic;

    ValueObject<bool> modelEnabled;

    void Awake()
    {
        // Created first because the Health setter used later in Awake reads it.
        SuppressHealthChangeCallbacks = new Semaphore();

        if (!string.IsNullOrEmpty(characterDisplayNameKey))
        {
            characterDisplayName = GameRoot.Instance.TextManager.GetText(characterDisplayNameKey);
        }

        IsSensing = true;

        // Each status flag and its handler is created here, before any getter or
        // UpdateSpellInfluencedData reads its Value.
        isSlowed = new ValueObject<bool>(this, true);
        IsSlowed.ValueChanged += IsSlowed_ValueChanged;

        isHasted = new ValueObject<bool>(this, true);
        IsHasted.ValueChanged += IsHasted_ValueChanged;

        isBurning = new ValueObject<bool>(this, true);
        IsBurning.ValueChanged += IsBurning_ValueChanged;

        isBlinded = new ValueObject<bool>(this, true);
        IsBlinded.ValueChanged += IsBlinded_ValueChanged;

        modelEnabled = new ValueObject<bool>(this, false);
        // Set before the handler is attached, so this assignment does not run
        // ModelEnabled_Changed.
        modelEnabled.Value = true;
        ModelEnabled.ValueChanged += ModelEnabled_Changed;

        CollisionInfoCollection = new List<ICollision>();

        if (modelObject == null)
        {
            modelObject = gameObject;
        }
        ModelObjectGameObject = modelObject;
        ModelObjectTransform = modelObject.transform;
        // The legacy Animation component on the model; every AnimationState below comes from it.
        ModelObjectAnimation = modelObject.animation;

        if (scaleTransform == null)
        {
            scaleTransform = ModelObjectTransform;
        }

        // When soundSource is assigned, sounds are positioned at it; otherwise at the model.
        if (soundSource == null)
        {
            SoundSourcePosition = new Vector3Transform(ModelObjectTransform);
        }
        else
        {
            SoundSourcePosition = new Vector3Transform(soundSource);
        }

        // Adds an event relay on the collider's object so its enter and stay collisions reach
        // FloorCollisionInfoProcess; characterCollider must be assigned.
        CollisionEventsComponent collisionEvents = characterCollider.transform.gameObject.AddComponent<CollisionEventsComponent>();
        collisionEvents.CollisionStay += CharacterCollider_CollisionStay;
        collisionEvents.CollisionEnter += CharacterCollider_CollisionEnter;

        // Measured before Start rescales the collider for growth, so it is the unscaled thickness.
        baseColliderThickness = GetColliderThickness(characterCollider);

        foodTypes = foodTypes.Distinct();

        // Additive, full weight, speed 0: a pose layered over the other clips that LateUpdate
        // scrubs by growth, e.g. ratio .5 shows the clip's midpoint.
        if (growth != null)
        {
            AnimationUtils.AddAnimationClipWhenDifferentOrMissing(ModelObjectAnimation, growth);
            growthAnim = ModelObjectAnimation[growth.name];
            growthAnim.wrapMode = WrapMode.ClampForever;
            growthAnim.blendMode = AnimationBlendMode.Additive;
            growthAnim.weight = 1f;
            growthAnim.speed = 0f;
            growthAnim.normalizedTime = 0f;
            growthAnim.enabled = true;
        }
        
        if (pose != null)
        {
            AnimationUtils.AddAnimationClipWhenDifferentOrMissing(ModelObjectAnimation, pose);
            poseAnim = ModelObjectAnimation[pose.name];
            poseAnim.wrapMode = WrapMode.Loop;
            poseAnim.layer = 0;
            poseAnim.weight = 0.0f;
            poseAnim.enabled = false;
        }
        
        // Walk and run share layer 1, enabled at weight 0; Update sets their weights and speeds
        // every frame.
        if (walk != null)
        {
            AnimationUtils.AddAnimationClipWhenDifferentOrMissing(ModelObjectAnimation, walk);
            walkAnim = ModelObjectAnimation[walk.name];
            walkAnim.wrapMode = WrapMode.Loop;
            walkAnim.layer = 1;
            walkAnim.weight = 0.0f;
            walkAnim.enabled = true;
        }

        if (run != null)
        {
            AnimationUtils.AddAnimationClipWhenDifferentOrMissing(ModelObjectAnimation, run);
            runAnim = ModelObjectAnimation[run.name];
            runAnim.wrapMode = WrapMode.Loop;
            runAnim.layer = 1;
            runAnim.weight = 0.0f;
            runAnim.enabled = true;
        }

        // Idle, eat, attack, build and special share layer 2, above movement.
        if (idle != null)
        {
            AnimationUtils.AddAnimationClipWhenDifferentOrMissing(ModelObjectAnimation, idle);
            idleAnim = ModelObjectAnimation[idle.name];
            idleAnim.wrapMode = loopIdle ? WrapMode.Loop : WrapMode.ClampForever;
            idleAnim.layer = 2;
        }

        if (eat != null)
        {
            AnimationUtils.AddAnimationClipWhenDifferentOrMissing(ModelObjectAnimation, eat);
            eatAnim = ModelObjectAnimation[eat.name];
            eatAnim.wrapMode = WrapMode.ClampForever;
            eatAnim.layer = 2;
        }
        
        if (attack != null)
        {
            AnimationUtils.AddAnimationClipWhenDifferentOrMissing(ModelObjectAnimation, attack);
            attackAnim = ModelObjectAnimation[attack.name];
            attackAnim.wrapMode = WrapMode.ClampForever;
            // Additive attack blends over the walk or run clip instead of replacing it.
            if (AttackWhenRunning) {
                attackAnim.blendMode = AnimationBlendMode.Additive;
            }
            attackAnim.layer = 2;
        }
        
        // Die sits on layer 3, the highest used here, so it overrides all other clips.
        if (die != null)
        {
            AnimationUtils.AddAnimationClipWhenDifferentOrMissing(ModelObjectAnimation, die);
            dieAnim = ModelObjectAnimation[die.name];
            dieAnim.wrapMode = WrapMode.ClampForever;
            dieAnim.layer = 3;
        }
                
        // Stand is the base layer-0 pose at full weight when assigned.
        if (stand != null)
        {
            AnimationUtils.AddAnimationClipWhenDifferentOrMissing(ModelObjectAnimation, stand);
            standAnim = ModelObjectAnimation[stand.name];
            standAnim.wrapMode = WrapMode.Loop;
            standAnim.layer = 0;
            standAnim.weight = 1.0f;
            standAnim.enabled = true;
        }

        if (build != null)
        {
            AnimationUtils.AddAnimationClipWhenDifferentOrMissing(ModelObjectAnimation, build);
            buildAnim = ModelObjectAnimation[build.name];
            buildAnim.wrapMode = WrapMode.Loop;
            buildAnim.layer = 2;
        }

        // Without a stand clip, pose becomes the base layer instead.
        if (stand == null && pose != null)
        {
            poseAnim.enabled = true;
            poseAnim.weight = 1f;
        }

        if (special != null)
        {
            AnimationUtils.AddAnimationClipWhenDifferentOrMissing(ModelObjectAnimation, special);
            specialAnim = ModelObjectAnimation[special.name];
            specialAnim.wrapMode = WrapMode.ClampForever;
            specialAnim.layer = 2;
        }

        // Created after all states are configured; the Animate methods swap its blender.
        AnimationsController = new AnimationsController(ModelObjectAnimation);
        
        Body = characterCollider.rigidbody;

        // Reading mass here needs a rigidbody on the character collider.
        baseMass = Body.mass;

        // Must run before UpdateMaxStaminValue, which reads the PositiveHumor upgrade.
        InitialiseTechnologyData();

        MaxHealth = health;
        // The base comes from the serialized stamina; the upgrade may raise MaxStamina above it.
        MaxStamina = baseMaxStamina = stamina;
        UpdateMaxStaminValue();

        // If the upgrade raised the maximum, this lifts Stamina to it through the setter and
        // raises its events.
        Stamina = MaxStamina;
        // health already equals MaxHealth here, so the setter returns early and IsHealthy is set
        // by hand.
        Health = MaxHealth;
        IsHealthy = true;

        // Runs the death check once, so an animal configured with zero health dies at once.
        OnHealthChanged();

        MaxNutrition = maxNutrition;

        // The smell value is computed on demand, so it follows growth without further messages.
        SmellDelegated smell = new SmellDelegated(this, OnGetSmellValue);
        Messenger.Broadcast<SmellAppearedMessage>(MessangerMessage.AnimalSmellAppeared, new SmellAppearedMessage(smell));

        SeparateFromBodyPredicate = SeparationPredicateFunc;
    }

    void Start()
    {
        if (Character == null)
            throw new GameException("Character have to be set before start");

        // Group changes add or remove the group member effect.
        Character.Group.CharactersGroupChanged += Character_CharactersGroupChanged;
        ValidateCharacterGroupEffect();

        // Resizes collider and mass and broadcasts growth; the broadcast needs Character, which is
        // why this runs in Start.
        SetGrowthRatio(initialGrowthRatio);

        if (notificationPosition != null)
        {
            if (usesExhaustedNotification) ExhaustedNotification = GameRoot.Instance.NotificationCenter.GetExhaustedNotification(new Vector3Transform(notificationPosition));
            if (usesWoundedNotification) WoundedNotification = GameRoot.Instance.NotificationCenter.GetWoundedNotification(new Vector3Transform(notificationPosition));
            if (usesAdultNotification) AdultNotification = GameRoot.Instance.NotificationCenter.GetAdultNotification(new Vector3Transform(notificationPosition));
        }

        // Syncs effect visuals and build animation speed with the current status flags.
        UpdateSpellInfluencedData();
        UpdateMaxStaminValue();
    }

    private void Character_CharactersGroupChanged(object sender, ValueChangingEventArgs<CharactersGroup> e)
    {
        ValidateCharacterGroupEffect();
    }

    private void ValidateCharacterGroupEffect()
    {
        // Keeps at most one group effect, parented under the agent root while the character is a
        // group member.
        bool isGroupMember = Character.Group.IsGroupMember;

        if (!isGroupMember && CurrentGroupMemberEffect != null)
        {
            ObjectUtils.Destroy(CurrentGroupMemberEffect);
            CurrentGroupMemberEffect = null;
        }

        if (isGroupMember && groupMemberEffectPrefab != null && CurrentGroupMemberEffect == null)
        {
            Transform transform = Character.AgentRoot.transform;
            CurrentGroupMemberEffect = Instantiate(groupMemberEffectPrefab, transform.position, transform.rotation) as GameObject;
            CurrentGroupMemberEffect.transform.parent = transform;            
        }
    }

    private bool SeparationPredicateFunc(Collider other)
    {
        // Non-character colliders always separate; only a collider whose character is this one's
        // prey returns false.
        ICharacterComponent otherComponent = other.transform.FindComponentUp<ICharacterComponent>();
        if (otherComponent == null) return true;
        CharactersRelation characterRelation = GameRoot.Instance.CharactersRelationsManager.GetRelation(Character, otherComponent.Character);
        if (characterRelation == CharactersRelation.Prey) return false;
        return true;
    }

    void InitialiseTechnologyData()
    {
        // Only listed character types get upgrade references and the upgrade listener.
        if (characterTypesForUpgrades.Contains(characterType))
        {
            SuperThrowUpgrade = GameRoot.Instance.UpgradesManager.SkillSuperThrow;
            SuperThrowUpgradeData = GameRoot.Instance.TechnologyDataManager.GetTechnologyData(TechnologyName.SkillSuperThrow);

            PositiveHumorUpgrade = GameRoot.Instance.UpgradesManager.SkillPositiveHumor;
            PositiveHumorUpgradeData = GameRoot.Instance.TechnologyDataManager.GetTechnologyData(TechnologyName.SkillPositiveHumor);

            SixthSenseUpgrade = GameRoot.Instance.UpgradesManager.SkillSixthSense;
            SixthSenseUpgradeData = GameRoot.Instance.TechnologyDataManager.GetTechnologyData(TechnologyName.SkillSixthSense);

            CheapShotUpgrade = GameRoot.Instance.UpgradesManager.CheapShot;
            CheapShotUpgradeData = GameRoot.Instance.TechnologyDataManager.GetTechnologyData(TechnologyName.CheapShot);

            MultiShotUpgrade = GameRoot.Instance.UpgradesManager.MultiShot;
            MultiShotUpgradeData = GameRoot.Instance.TechnologyDataManager.GetTechnologyData(TechnologyName.MultiShot);

            StrongShotUpgrade = GameRoot.Instance.UpgradesManager.StrongShot;
            StrongShotUpgradeData = GameRoot.Instance.TechnologyDataManager.GetTechnologyData(TechnologyName.StrongShot);

            Messenger.AddListener<UpgradeCompletedMessage>(MessangerMessage.UpgradeCompleted, Messenger_UpgradeCompleted);
        }
    }

    private void Messenger_UpgradeCompleted(UpgradeCompletedMessage message)
    {
        // Only PositiveHumor needs a handler because max stamina is cached; the other upgrades are
        // read live in their getters.
        if (message.Upgrade == PositiveHumorUpgrade) UpdateMaxStaminValue();
    }

    protected override void OnDestroyInDestroyable()
    {
        base.OnDestroyInDestroyable();
        // Unsubscribes every handler attached in Awake and Start.
        Character.Group.CharactersGroupChanged -= Character_CharactersGroupChanged;

        IsBlinded.ValueChanged -= IsBlinded_ValueChanged;
        IsBurning.ValueChanged -= IsBurning_ValueChanged;
        IsSlowed.ValueChanged -= IsSlowed_ValueChanged;
        IsHasted.ValueChanged -= IsHasted_ValueChanged;
        ModelEnabled.ValueChanged -= ModelEnabled_Changed;

        SeparateFromBodyPredicate = null;

        if (ExhaustedNotification != null) {
            ExhaustedNotification.Release();
        }
        if (WoundedNotification != null) {
            WoundedNotification.Release();
        }
        if (AdultNotification != null) {
            AdultNotification.Release();
        }

        // Uses the same type test as InitialiseTechnologyData, so only registered listeners are
        // removed.
        if (characterTypesForUpgrades.Contains(characterType))
        {
            Messenger.RemoveListener<UpgradeCompletedMessage>(MessangerMessage.UpgradeCompleted, Messenger_UpgradeCompleted);
        }
    }

    private void ModelEnabled_Changed(object sender, ValueChangedEventArgs<bool> args)
    {
        // Disabling the component also stops its Update, FixedUpdate and LateUpdate.
        this.enabled = args.Value;
        characterCollider.enabled = args.Value;

        if (!args.Value)
        {
            // Saves isKinematic before forcing it, so physics leaves the hidden body in place;
            // enabling restores the saved value.
            whenEnabledIsKinematic = characterCollider.rigidbody.isKinematic;
            characterCollider.rigidbody.isKinematic = true;
        }
        else
        {
            characterCollider.rigidbody.isKinematic = whenEnabledIsKinematic;
        }

        // Hides or shows the notifications at once, since Update no longer runs while disabled.
        NotificationsUpdate();

        // Only the one Renderer found below the model is toggled.
        Renderer renderer = ModelObjectTransform.FindComponentDown<Renderer>();
        if (renderer != null)
        {
            renderer.enabled = args.Value;
        }
    }

    private float GetColliderThickness(Collider collider)
    {
        if (collider == null)
            throw new ArgumentNullException("collider");

        // Sphere and capsule return their diameter, e.g. radius .4 gives .8; a box returns its x
        // size.
        SphereCollider sphere = collider as SphereCollider;
        if (sphere != null)
            return sphere.radius * 2f;

        CapsuleCollider capsule = collider as CapsuleCollider;
        if (capsule != null)
            return capsule.radius * 2f;

        BoxCollider box = collider as BoxCollider;
        if (box != null)
            return box.size.x;

        // A BoxCollider passes here, but OnGrowthChanged, called from Start, accepts only sphere
        // and capsule.
        throw new GameException("Not supported collider type!");
    }

    private void CharacterCollider_CollisionEnter(object sender, CollisionEnterEventArgs args)
    {
        FloorCollisionInfoProcess(args.CollisionInfo);
    }

    private void CharacterCollider_CollisionStay(object sender, CollisionStayEventArgs args)
    {
        FloorCollisionInfoProcess(args.CollisionInfo);
    }

    private void FloorCollisionInfoProcess(ICollision collision)
    {
        // Every collision is kept for the FloorNormal search, floor or not.
        CollisionInfoCollection.Add(collision);

        foreach (ContactPoint contactPoint in collision.Contacts)
        {
            // Any contact whose normal has a positive up component marks the collider as floor,
            // including steep slopes short of vertical.
            if (Vector3.Dot(contactPoint.normal, Vector3.up) > 0F)
            {
                if (!floorColliders.Contains(collision.Collider))
                    floorColliders.Add(collision.Collider);
                break;
            }
        } 
    }

    private float OnGetSmellValue()
    {
        return GetGrowthScale() * generatesSmell;
    }

    public float baseMaxStamina;

    public bool IsExhausted { get; protected set; }

    /// <summary>
    /// Changing the maximum does not clamp the current Stamina; the event fires only on a real
    /// change.
    /// </summary>
    public float MaxStamina
    {
        get
        {
            return maxStamina;
        }
        set
        {
            if (value == maxStamina) return;
            maxStamina = value;
            if (MaxStaminaChanged != null) MaxStaminaChanged(this, new ValueChangedEventArgs<float>(maxStamina));
        }
    }
    float maxStamina;

    public float Stamina
    {
        get
        {
            return stamina;
        }
        set {
            // Clamped to 0 through MaxStamina; with a maximum of 100, setting 120 stores 100, and
            // an unchanged value returns before any event.
            value = Mathf.Clamp(value, 0f, MaxStamina);
            if (stamina == value) return;
            ValueChangingEventArgs<float> changingEventArgs = new ValueChangingEventArgs<float>(value);
            if (StaminaChanging != null) {                
                StaminaChanging(this, changingEventArgs);
                value = changingEventArgs.Value;
            }
            stamina = value;
            if (StaminaChanged != null) StaminaChanged(this, new ValueChangedEventArgs<float>(stamina));
            // Exhaustion means exactly zero stamina; events and the broadcast fire only when the
            // state flips.
            bool isExhusted = Stamina == 0f;
            if (IsExhausted != isExhusted)
            {
                IsExhausted = isExhusted;
                if (IsExhaustedChanged != null) IsExhaustedChanged(this, new ValueChangedEventArgs<bool>(isExhusted));
                Messenger.Broadcast<CharacterValueChangedMessage<bool>>(MessangerMessage.CharacterIsExhaustedChanged, new CharacterValueChangedMessage<bool>(Character, isExhusted));
            }
        }
    }

    private void UpdateMaxStaminValue()
    {
        float maxStaminaValue = baseMaxStamina;
        if (PositiveHumorUpgrade != null && PositiveHumorUpgrade.IsUpgraded)
        {
            // With a base of 100 and an upgrade value of .25, max stamina becomes 125.
            maxStaminaValue = baseMaxStamina * (1f + PositiveHumorUpgradeData.values[0]);
        }
        MaxStamina = maxStaminaValue;
    }

    void AnimateAttackSquence()
    {
        // Assigning a new blender replaces whatever sequence the controller was running, so the
        // latest Animate call wins.
        IAnimationControllerBlender animationControllerBlender = new PlayOnceAnimationControllerBlender(attackAnim, 10f, 10f);
        AnimationsController.AnimationControllerBlender = animationControllerBlender;
    }

    void AnimateEatSequence()
    {
        IAnimationControllerBlender animationControllerBlender = new PlayOnceAnimationControllerBlender(eatAnim, 10f, 10f);
        AnimationsController.AnimationControllerBlender = animationControllerBlender;
    }

    void AnimateSpecialSequence()
    {
        IAnimationControllerBlender animationControllerBlender = new PlayOnceAnimationControllerBlender(specialAnim, 10f, 10f);
        AnimationsController.AnimationControllerBlender = animationControllerBlender;
    }

    void AnimateIdleSequence()
    {
        IAnimationControllerBlender animationControllerBlender = new FadeInAndPlayAnimationControllerBlender(idleAnim, 10f, 10f);
        AnimationsController.AnimationControllerBlender = animationControllerBlender;
    }

    void AnimateIdleFadeOutSequence()
    {
        IAnimationControllerBlender animationControllerBlender = new FadeOutAnimationControllerBlender(idleAnim, 10f);
        AnimationsController.AnimationControllerBlender = animationControllerBlender;        
    }

    void AnimateBuildSequence()
    {
        // The build sequences use different fade rates from the other sequences.
        IAnimationControllerBlender animationControllerBlender = new FadeInAndPlayAnimationControllerBlender(buildAnim, 5f, 5f);
        AnimationsController.AnimationControllerBlender = animationControllerBlender;
    }

    void AnimateBuildFadeOutSequence()
    {
        IAnimationControllerBlender animationControllerBlender = new FadeOutAnimationControllerBlender(buildAnim, 5f);
        AnimationsController.AnimationControllerBlender = animationControllerBlender;        
    }

    #region Unity Events ==========================================================================

    void Update()
    {
        // A zero delta, as when the game is paused, skips the whole update.
        if (Time.deltaTime == 0f) return;

        CurrentLifeTime += Time.deltaTime;
        if (hasLifeTime && CurrentLifeTime >= lifeTime)
        {
            // Setting zero each later frame is harmless: the setter returns early once dead.
            Health = 0f;
        }

        SpecialDelayTimeLeft -= Time.deltaTime;

        // Effects update before stamina and notifications so those read this frame's flags.
        SpellsUpdate(Time.deltaTime);
        StaminaUpdate(Time.deltaTime);
        NotificationsUpdate();

        SoundUpdate(Time.deltaTime);

        AnimationsController.Update(Time.deltaTime);

        // Blending needs both clips and non-zero speeds, which the divisions below rely on.
        if (walk == null || run == null || walkSpeed == 0f || runSpeed == 0f) return;

        // Smooths toward the locomotion speed over about .2 s; airborne, the target is 0 so the
        // legs slow down.
        float speed = Mathf.SmoothDamp(lastSpeed, IsOnGround ? LocomotionResult.currentSpeed : 0f, ref speedChangeSpeed, .2f);
        float angle = Mathf.SmoothDampAngle(lastAngleSpeed, IsOnGround ? LocomotionResult.currentAngularSpeed : 0f, ref angleSpeedChangeSpeed, .2f);
        lastSpeed = speed;
        lastAngleSpeed = angle;

        // Ground speed the clip shows at normal playback and current scale; the multiplier is the
        // playback rate that matches walkSpeed, e.g. distance 1, length .5 s and scale 1 give 2,
        // and walkSpeed 2 gives rate 1.
        float walkMovementMultiplier = walkCycleDistance / walkAnim.length * GetGrowthScale();
        float walkSpeedMultiplier = walkSpeed / walkMovementMultiplier;

        float walkAnimLayerWeight = 0f;
        float walkSpeedAnimValue = 1f * walkSpeedMultiplier;

        float runMovementMultiplier = runCycleDistance / runAnim.length * GetGrowthScale();
        float runSpeedMultiplier = runSpeed / runMovementMultiplier;

        float runAnimLayerWeight = 0f;
        float runSpeedAnimValue = 1f * runSpeedMultiplier;
        
        if (speed <= walkSpeed)
        {
            runAnimLayerWeight = 0f;
            // Below walk speed, walk weight grows with speed and run stays off.
            walkAnimLayerWeight = speed / walkSpeed * walkSpeedMultiplier;

            // animate turning
            float turnAnimationWeight = LocomotionResult.currentAngularSpeed / MaxAngularSpeed;
            walkAnimLayerWeight = Mathf.Max(turnAnimationWeight, walkAnimLayerWeight);

        }
        else if (speed >= runSpeed)
        {
            walkAnimLayerWeight = 0f;
            runAnimLayerWeight = 1f;
            // Above run speed, the run clip plays faster in proportion to the speed.
            runSpeedAnimValue = speed / runSpeed * runSpeedMultiplier;
        }
        else {
            // Between the two speeds, weights cross-fade linearly: walk 2, run 3 and speed 2.5
            // give .5 each.
            float lerpThing = (speed - walkSpeed) / (runSpeed - walkSpeed);

            walkAnimLayerWeight = 1f - lerpThing;
            runAnimLayerWeight = lerpThing;

            walkSpeedAnimValue = speed / walkSpeed * walkSpeedMultiplier;

            runSpeedAnimValue = speed / runSpeed * runSpeedMultiplier;
            
            // Both clips get one blended playback rate so their cycles stay in step during the
            // cross-fade.
            float speedAnimValueBlend = walkSpeedAnimValue * (1f - lerpThing) + runSpeedAnimValue * lerpThing;

            walkSpeedAnimValue = speedAnimValueBlend;
            runSpeedAnimValue = speedAnimValueBlend;
        }

        // Weights are clamped to 0 through 1 because the turning and speed terms can exceed 1.
        walkAnim.weight = Mathf.Clamp01(walkAnimLayerWeight);
        walkAnim.speed = walkSpeedAnimValue * walkAnimationSpeedMultiplier;

        runAnim.weight = Mathf.Clamp01(runAnimLayerWeight);
        runAnim.speed = runSpeedAnimValue * runAnimationSpeedMultiplier;        
    }

    private void FixedUpdate()
    {        
        // Floor contacts are collected by collision callbacks during the physics step and read
        // here in the next FixedUpdate, then cleared.
        if (floorColliders.Count > 0)
        {
            IsOnGround = true;
            floorColliders.Clear();
        }
        else
        {
            IsOnGround = false;
        }

        // Keeps the body awake every physics step.
        Body.WakeUp();

        Vector3 unitPosition = Character.Position;

        float smallest = float.MaxValue;
        ContactPoint nearestContact = new ContactPoint();
        foreach (ICollision collision in CollisionInfoCollection)
        {
            foreach (ContactPoint contactPoint in collision.Contacts)
            {
                // Squared distance is enough for finding the nearest contact and avoids a square
                // root.
                float currentDistance = (contactPoint.point - unitPosition).sqrMagnitude;
                if (currentDistance < smallest)
                {                    
                    smallest = currentDistance;
                    nearestContact = contactPoint;
                }
            }            
        }

        // Uses the normal of the nearest contact of any collision, a wall included; with no
        // contacts the floor is taken as flat.
        FloorNormal = smallest < float.MaxValue ? nearestContact.normal : Vector3.up;
        CollisionInfoCollection.Clear();
    }

    private void LateUpdate()
    {
        if (Time.deltaTime == 0f) return;

        // LateUpdate runs after animation sampling, so the scale written here wins over any scale
        // the clips put on scaleTransform.
        if (growth != null) 
        {
            growthAnim.normalizedTime = growthRatio;
        }
        float growthScale = GetGrowthScale();        
        scaleTransform.localScale = new Vector3(growthScale, growthScale, growthScale);
    }

    #endregion Unity Events =======================================================================

    /// <summary>
    /// Called from each status flag handler and from Start, it spawns or destroys the visual for
    /// each effect and resets the build clip's speed.
    /// </summary>
    void UpdateSpellInfluencedData()
    {
        if (IsHasted.Value)
        {
            if (CurrentHasteEffect == null && hasteEffectPrefab != null)
            {
                CurrentHasteEffect = Instantiate(hasteEffectPrefab, ModelObjectTransform.position, ModelObjectTransform.rotation) as GameObject;
                CurrentHasteEffect.transform.parent = ModelObjectTransform;
            }
        }
        else if (CurrentHasteEffect != null)
        {
            ObjectUtils.Destroy(CurrentHasteEffect);
            CurrentHasteEffect = null;
        }

        if (IsSlowed.Value)
        {
            if (CurrentSlowEffect == null && slowEffectPrefab != null)
            {
                CurrentSlowEffect = Instantiate(slowEffectPrefab, ModelObjectTransform.position, ModelObjectTransform.rotation) as GameObject;
                CurrentSlowEffect.transform.parent = ModelObjectTransform;
            }
        }
        else if (CurrentSlowEffect != null)
        {
            ObjectUtils.Destroy(CurrentSlowEffect);
            CurrentSlowEffect = null;
        }

        if (IsBlinded.Value)
        {
            if (CurrentBlindEffect == null && blindEffectPrefab != null)
            {
                CurrentBlindEffect = Instantiate(blindEffectPrefab, ModelObjectTransform.position, ModelObjectTransform.rotation) as GameObject;
                CurrentBlindEffect.transform.parent = ModelObjectTransform;
            }
        }
        else if (CurrentBlindEffect != null)
        {
            ObjectUtils.Destroy(CurrentBlindEffect);
            CurrentBlindEffect = null;
        }

        float constructionMultiplier = GetSpeedMultiplierForConstructing();
        // Build animation speed follows the construction multiplier, e.g. 1.2 when hasted.
        if (buildAnim != null) buildAnim.speed = constructionMultiplier;
    }

    public float GetSpeedMultiplierForMovement()
    {
        float exhaustedMultiplier = (exhaustedModifySpeed && IsExhausted) ? whenExhaustedSpeedMultliplier : 1f;
        // Haste adds and slow subtracts before exhaustion scales; haste .5, slow .3 and exhaustion
        // multiplier .5 give (1 + .5 - .3) times .5, or .6.
        return (1f + (IsHasted.Value ? HasteValue : 0f) - (IsSlowed.Value ? SlowValue : 0f)) * exhaustedMultiplier;
    }

    public float GetSpeedMultiplierForConstructing()
    {
        // Same formula as movement, but with the construction exhaustion settings.
        float exhaustedMultiplier = (exhaustedModifyConstrutionSpeed && IsExhausted) ? whenExhaustedConstrutionSpeedMultliplier : 1f;
        return (1f + (IsHasted.Value ? HasteValue : 0f) - (IsSlowed.Value ? SlowValue : 0f)) * exhaustedMultiplier;
    }

    private void SpellsUpdate(float dTime)
    {
        UpdateHasteSpell(dTime);
        UpdateSlowSpell(dTime);
        UpdateBlindSpell(dTime);
        UpdateBurningSpell(dTime);
    }

    private void StaminaUpdate(float dTime)
    {
        if (exhaustStaminaWhenMoving)
        {
            Stamina -= dTime;
        }
    }

    private void NotificationsUpdate()
    {
        // Exhaustion only counts while the model is enabled.
        bool isExhausted = ModelEnabled.Value && IsExhausted;
        bool isWounded = MaxHealth * isHealthyNotificationHealthRatio >= Health;
        
        if (ExhaustedNotification != null)
        {
            // Wounded takes precedence: an exhausted but wounded animal shows only the wounded
            // notification.
            ExhaustedNotification.SetVisibility(ModelEnabled.Value && isExhausted && !isWounded);            
        }

        if (WoundedNotification != null)
        {
            WoundedNotification.SetVisibility(ModelEnabled.Value && isWounded);
        }

        if (AdultNotification != null)
        {
            // The adult notification shows while fully grown and the model is enabled.
            if (IsFullyGrown && ModelEnabled.Value)
            {
                AdultNotification.Show();
            }
            else
            {
                AdultNotification.Hide();
            }            
        }
    }

    private void SoundUpdate(float dTime)
    {
        // RandomSoundInfo is read twice, once for the check and once to play, each time a new
        // random pick.
        if (RandomSoundInfo != null)
        {
            currentRandomSoundTime -= dTime;
            if (currentRandomSoundTime <= 0f)
            {
                currentRandomSoundTime = MathUtils.RandomDeviation(randomSoundLatency, randomSoundLatencyDeviation);
                GameRoot.Instance.SoundManager.PlaySound(RandomSoundInfo);
            }
        }
    }

    #region IStartableHealableGrowableDestroyable -------------------------------------------------

    public void Eat()
    {
        // Restarts the clip only if it has fully faded; the small weight makes Eating non-zero at
        // once, blocking CanMove before the blender ramps up.
        if (eat != null && eatAnim.weight == 0f)
        {
            eatAnim.time = 0f;
            eatAnim.weight = 0.01f;
        }
        AnimateEatSequence();
    }

    public void Die()
    {
        if (die != null)
        {
            if (dieAnim.weight == 0f)
            {
                dieAnim.time = 0f;
                dieAnim.weight = 0.01f;
            }
            // Cross-fades to the die clip over .3 s; on layer 3 it overrides everything else.
            ModelObjectAnimation.CrossFade(die.name, 0.3f);
        }

        if (DeathSoundInfo != null)
        {
            GameRoot.Instance.SoundManager.PlaySound(DeathSoundInfo);
        }
    }

    public void Raise()
    {
        // Fades the die clip out over .3 s; Dying reads zero again once the fade ends.
        if (die != null)
            ModelObjectAnimation.Blend(die.name, 0f, 0.3f);
    }

    public void Idle()
    {        
        if (idle != null)
        {
            if (idleAnim.weight == 0f)
            {
                idleAnim.time = 0f;
                // Unlike the other clips, idle restarts at weight 0, so Idling stays zero until
                // the blender raises it.
                idleAnim.weight = 0.00f;
            }
            AnimateIdleSequence();
        }
    }

    public void IdleFadeOut()
    {
        if (idle != null)
        {
            AnimateIdleFadeOutSequence();
        }
    }

    public void Attack()
    {
        if (attack != null)
        {
            if (attackAnim.weight == 0f)
            {
                attackAnim.time = 0f;
                attackAnim.weight = 0.01f;
            }
            AnimateAttackSquence();
        }

        if (AttackSoundInfo != null)
        {
            GameRoot.Instance.SoundManager.PlaySound(AttackSoundInfo);
        }
    }

    public void Build()
    {
        if (build != null)
        {
            if (buildAnim.weight == 0f)
            {
                buildAnim.time = 0f;
                buildAnim.weight = 0.01f;
            }
            AnimateBuildSequence();
        }
        // Sensing is off while building and turned back on by BuildFadeOut.
        IsSensing = false;
    }

    public void BuildFadeOut()
    {
        if (build != null)
        {
            AnimateBuildFadeOutSequence();
        }
        IsSensing = true;
    }

    public void Special()
    {
        // The cooldown starts even when no special clip is assigned.
        SpecialDelayTimeLeft = specialDelay;

        if (special != null)
        {
            if (specialAnim.weight == 0f)
            {
                specialAnim.time = 0f;
                specialAnim.weight = 0.01f;
            }
            AnimateSpecialSequence();
        }

        if (SpecialSoundInfo != null)
        {
            GameRoot.Instance.SoundManager.PlaySound(SpecialSoundInfo);
        }
    }

    /// <summary>
    /// With ClampForever, normalizedTime passes 1 and stays there after the clip ends.
    /// </summary>
    public bool DyingFinished { get { return dieAnim.normalizedTime >= 1f; } }

    /// <summary>
    /// Activity getters return clip weights, so any non-zero value means the clip is fading in,
    /// playing or fading out.
    /// </summary>
    public float Dying { get { return die == null ? 0f : dieAnim.weight; } }

    public float Eating { get { return eat == null ? 0f : eatAnim.weight; } }

    public float Attacking { get { return attack == null ? 0f : attackAnim.weight; } }

    public float Idling { get { return idle == null ? 0f : idleAnim.weight; } }

    public float Building { get { return build == null ? 0f : buildAnim.weight; } }

    public float Specialing { get { return special == null ? 0f : specialAnim.weight; } }

    public bool IsReadyToTakeAction
    {
        get { return CanMove; }
    }

    public float GetGrowthScale()
    {
        // Linear from minScale at ratio 0 to 1 at ratio 1; minScale .5 with ratio .5 gives .75.
        return minScale + growthRatio * (1f - minScale);
    }

    void OnGrowthChanged()
    {
        SphereCollider sphereCollider = characterCollider as SphereCollider;
        CapsuleCollider capsuleCollider = characterCollider as CapsuleCollider;

        // Only sphere and capsule colliders can be resized for growth.
        if (sphereCollider == null && capsuleCollider == null)
            throw new GameException("Not supported Collider type");

        float growthScale = GetGrowthScale();

        if (sphereCollider != null)
        {
            // A zero reference means this is the first call, so the collider's current unscaled
            // size is captured.
            if (referenceRadius == 0f) {
                referenceRadius = sphereCollider.radius;
                referenceCenter = sphereCollider.center;
            }
            sphereCollider.radius = referenceRadius * growthScale;
            sphereCollider.center = referenceCenter * growthScale;
        }

        if (capsuleCollider != null)
        {
            if (referenceRadius == 0f) {
                referenceRadius = capsuleCollider.radius;
                referenceHeight = capsuleCollider.height;
                referenceCenter = capsuleCollider.center;
            }
            capsuleCollider.radius = referenceRadius * growthScale;
            capsuleCollider.height = referenceHeight * growthScale;
            capsuleCollider.center = referenceCenter * growthScale;
        }

        // Body is this same rigidbody, so the next line's baseMass product is the value that
        // remains.
        if (referenceMass == 0f)
            referenceMass = characterCollider.rigidbody.mass;
        characterCollider.rigidbody.mass = referenceMass * growthScale;

        Body.mass = baseMass * growthScale;

        // Size is taken after resizing, so it reflects the new scale.
        Size = characterCollider.bounds.size.magnitude;
    }

    void OnHealthChanged()
    {
        // On death the die clip and sound play, and the death message is sent for the character
        // found up the hierarchy.
        if (IsDead)
        {
            Die();
            ICharacterComponent characterComponent = transform.FindComponentUp<ICharacterComponent>();
            if (characterComponent != null && characterComponent.Character != null)
            {
                Messenger.Broadcast<CharacterDiesMessage>(MessangerMessage.CharacterDies, new CharacterDiesMessage(characterComponent.Character));
            }
        }
    }

    #endregion -------------------------------------------------------------------------------------

    public bool IsInNeedForRest { get { return MaxStamina * exhaustationAlertRatio >= Stamina; } }

    public bool IsRested { get { return Stamina >= MaxStamina; } }

    /// <summary>
    /// Death is exactly zero health; the setter clamps, so health cannot go below.
    /// </summary>
    public bool IsDead { get { return Health == 0f; } }

    public bool IsInNeedForRecovery { get { return MaxHealth * needRecoveryHealthRatio >= Health; } }

    public bool IsHealthy { get; protected set; }

    /// <summary>
    /// Changing the maximum does not clamp the current Health; the event fires only on a real
    /// change.
    /// </summary>
    public float MaxHealth
    {
        get {
            return maxHealth;
        }
        set {
            if (value == maxHealth) return;
            maxHealth = value;
            if (MaxHealthChanged != null) MaxHealthChanged(this, new ValueChangedEventArgs<float>(maxHealth));
        }
    }
    float maxHealth;

    /// <summary>
    /// While held, HealthChanging and HealthChanged are skipped, but the death check and IsHealthy
    /// update still run.
    /// </summary>
    public Semaphore SuppressHealthChangeCallbacks { get; protected set; }

    public float Health
    {
        get {
            return health;
        }
        set {
            // Death is final for this setter: once Health is zero, later assignments are ignored.
            if (IsDead) return;
            // Clamped to 0 through MaxHealth; an unchanged value returns before any event.
            value = Mathf.Clamp(value, 0f, MaxHealth);
            if (health == value) return;
            ValueChangingEventArgs<float> changeEvArgs = new ValueChangingEventArgs<float>(value);
            if (SuppressHealthChangeCallbacks.IsFree && HealthChanging != null)
            {
                HealthChanging(this, changeEvArgs);
                value = changeEvArgs.Value;
            }
            health = value;
            OnHealthChanged();
            if (SuppressHealthChangeCallbacks.IsFree && HealthChanged != null) HealthChanged(this, new ValueChangedEventArgs<float>(health));
            // Healthy only at full health, so any damage flips it to false and broadcasts.
            bool isHealthy = Health >= MaxHealth;
            if (IsHealthy != isHealthy)
            {
                IsHealthy = isHealthy;
                if (IsHealthyChanged != null) IsHealthyChanged(this, new ValueChangedEventArgs<bool>(isHealthy));
                Messenger.Broadcast<CharacterValueChangedMessage<bool>>(MessangerMessage.CharacterIsHealthyChanged, new CharacterValueChangedMessage<bool>(Character, isHealthy));
            }
        }
    }

    /// <summary>
    /// With MaxNutrition 10 and growth ratio .3, current nutrition is 3.
    /// </summary>
    public float CurrentNutrition { get { return MaxNutrition * GetGrowthRatio(); } }

    public float MaxNutrition { get; protected set; }

    public void ChangeNutritionBy(float amount)
    {
        // Nutrition 3 plus 4 gives ratio .7; adding 10 clamps to 10 and gives ratio 1.
        float result = Mathf.Clamp(CurrentNutrition + amount, 0f, MaxNutrition);
        SetGrowthRatio(result / MaxNutrition);
    }

    public bool IsFullyGrown { get { return GetGrowthRatio() >= 1f; } }

    public float GetGrowthRatio() { return growthRatio; }

    public void SetGrowthRatio(float growthStadium)
    {
        // Stored unclamped; resizing, the event and the broadcast follow on every call.
        growthRatio = growthStadium;
        OnGrowthChanged();
        if (GrowthChanged != null) GrowthChanged(this, new ValueChangedEventArgs<float>(growthRatio));
        Messenger.Broadcast<CharacterValueChangedMessage<float>>(MessangerMessage.CharacterGrowthChanged, new CharacterValueChangedMessage<float>(Character, growthRatio));
    }

    #endregion

    #region Special and Effects Classes

    /// <summary>
    /// One active haste: seconds remaining and speed bonus.
    /// </summary>
    private class HasteData
    {
        public HasteData(float duration, float value)
        {
            TimeLeft = duration;
            Value = value;
        }

        public float TimeLeft { get; set; }

        public float Value { get; set; }
    }

    private class SlowData
    {
        public SlowData(float duration, float value)
        {
            TimeLeft = duration;
            Value = value;
        }

        public float TimeLeft { get; set; }

        public float Value { get; set; }
    }

    /// <summary>
    /// One active burn; BurningLastDamageTime is the remaining-time mark of the last damage tick,
    /// in the same countdown units as BurningTimeLeft.
    /// </summary>
    private class BurningData
    {
        public BurningData(float damagePerSecond, float duration, float burningLastDamageTime)
        {
            DamagePerSecond = damagePerSecond;
            BurningTimeLeft = duration;
            BurningLastDamageTime = burningLastDamageTime;
        }

        public float DamagePerSecond { get; protected set; }

        public float BurningTimeLeft { get; set; }

        public float BurningLastDamageTime { get; set; }
    }

    /// <summary>
    /// One active blind: seconds remaining and the sight factor.
    /// </summary>
    private class BlindData
    {
        public BlindData(float duration, float value)
        {
            TimeLeft = duration;
            Value = value;
        }

        public float TimeLeft { get; set; }

        public float Value { get; set; }
    }

    #endregion Special and Effects Classes
}
