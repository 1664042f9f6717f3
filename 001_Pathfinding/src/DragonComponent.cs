/*
 * Runs a dragon boss as a state machine that advances once per physics step. The dragon rests on
 * its tower, and at the end of each idle period it alternates between a watering trip and an
 * attack. The attack is picked by weight from AttackOccurence entries whose conditions pass.
 * FixedUpdate dispatches on CurrentDragonState. Multi-phase handlers keep a step counter and
 * advance shared iterator properties (take-off, flight, landing, drinking) by one MoveNext per
 * step, nulling each one when it ends so the next use starts fresh. Segment health, stamina and
 * slow/haste values are funnelled into the dragon's own pools and speed ratio. Flights follow an
 * arc–line–arc ground path that is sampled into a polyline and lifted over obstacles.
 */
using Pathfinding;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DragonComponent : BaseDestroyableMonoBehaviour, IHealth, IStamina
{
    #region Json Fields

    public string displayName = "Dragon";
    /// <summary>
    /// When non-empty, Start replaces displayName with the text looked up under this key; an empty
    /// key leaves the serialized name in place.
    /// </summary>
    public string displayNameKey = string.Empty;

    /// <summary>
    /// Required: Awake throws without it. DragonCharacter reads its Character, which is used as the
    /// damage source and as the subject of every attackTargets check.
    /// </summary>
    public GenericCharacterComponent characterMainSegment;

    public Animation dragonAnimation;
    public Renderer dragonRenderer;

    public AnimationClip baseAnimClip;
    public AnimationClip idleAnimClip;
    public AnimationClip flyAnimClip;
    public AnimationClip flyBreathingClip;
    public AnimationClip fireballStrikeClip;
    public AnimationClip startAnimClip;
    public AnimationClip landAnimClip;
    public SoundInfoData landingSound;

    public AnimationClip idleTowerAnimClip;
    public AnimationWithOccurence[] secondaryIdleTowerAnimClips;
    public AnimationClip roarTowerAnimClip;
    public AnimationClip wingsFlapTowerClip;
    public AnimationClip igniteTowerRegionClip;
    public AnimationClip startTowerAnimClip;
    public AnimationClip landTowerAnimClip;
    public SoundInfoData landingOnTowerSound;

    public AnimationClip drinkAnimClip;
    public AnimationClip deathAnimClip;
    public AnimationClip destroyStructureAnimClip;

    /// <summary>
    /// Both altitude curves map the normalized time of the ground start or land animation to a
    /// height offset from the position where that animation began. They only apply when the dragon
    /// is not on its tower. The default flat lines leave the height unchanged.
    /// </summary>
    public AnimationCurve startAnimAltitudeChange = AnimationCurve.Linear(0f, 0f, 1f, 0f);
    public AnimationCurve landAnimAltitudeChange = AnimationCurve.Linear(0f, 0f, 1f, 0f);

    public float health = 100f;
    public float stamina = 100f;

    /// <summary>
    /// Sampled at CurrentTime each time an idle period ends. The result is multiplied by
    /// idleDurationRatioByHealthRatio at the current health fraction and by the difficulty's
    /// idleDurationRatio. With the defaults, any time past 1 s gives 20, times 1 times 1, so the
    /// idle lasts 20 s.
    /// </summary>
    public AnimationCurve idleDurationTime = AnimationCurve.Linear(0, 10, 1, 20);
    public AnimationCurve idleDurationRatioByHealthRatio = AnimationCurve.Linear(1, 1, 0, 1);

    /// <summary>
    /// Sampled once in Awake at a random time between zero and the curve's last key. With
    /// Linear(0,3,1,6) and a random value of 0.5, the interval is 4.5.
    /// </summary>
    public AnimationCurve secondaryIdleTowerIntervalTime = AnimationCurve.Linear(0, 3, 1, 6);

    /// <summary>
    /// Decides which characters count as targets when aiming fireballs and flame passes, when
    /// spreading roar fear, and when filling DragonAttackData counts.
    /// </summary>
    public CharacterPredicatesCollection attackTargets;

    /// <summary>
    /// Trigger whose colliders DragonAttackData inspects to count characters close to the dragon.
    /// </summary>
    public TriggerEventsComponent closeCharactersRegion;

    public Transform dragonBreath;
    public ParticleCollisionWithCharacterEventComponent breathParticleCollisionWithCharacter;
    /// <summary>
    /// Damage dealt for each breath particle that collides with a non-segment character. The
    /// incineration values below describe the burn applied to targets that are not already burning.
    /// </summary>
    public int breathDamagePerFireParticle = 1;
    /// <summary>
    /// Height added above the aim point for a flame pass. The pass covers breathFlightDistance
    /// centred on that point, and fire is emitted only over the middle breathingFireLengthRatio
    /// share of it.
    /// </summary>
    public float breathAltitude = 10f;
    public float breathFlightDistance = 100f;
    public float breathingFireLengthRatio = 0.5f;
    public float incinerationDamagePerSecond = 1f;
    public float incinerationDuration = 5f;
    public SoundInfoData breathSound;

    public GameObject dragonTornadoPrefab;
    public Transform[] dragonTornadoSpawnPlaces;
    public Transform[] dragonTornadoEffects;
    /// <summary>
    /// The tornado attack runs for dragonTornadoGeneratingDuration seconds and spawns one prefab at
    /// a random spawn place every dragonTornadoSpawningIntervalTime. The spawn clock is scaled by
    /// CurrentSpeedRatio.
    /// </summary>
    public float dragonTornadoGeneratingDuration = 5f;
    public float dragonTornadoSpawningIntervalTime = 1f;
    public SoundInfoData dragonTornadingSound;

    public GameObject fireballPrefab;
    public Transform fireballGenerationTransform;
    public float fireballInitialSpeed = 10f;
    /// <summary>
    /// Height above the aim point at which the fireball pass flies, so that the launched fireball's
    /// straight line crosses the aim point.
    /// </summary>
    public float fireballAltitude = 20f;
    /// <summary>
    /// Normalized time in the strike animation at which the fireball spawns. Awake also samples the
    /// animation at this time to measure the launch pose.
    /// </summary>
    public float fireballLaunchPositionInAnimation = 0.5f;
    public SoundInfoData fireballingSound;

    /// <summary>
    /// Normalized time in the demolition animation at which the targeted structure is demolished.
    /// </summary>
    public float destroyStructureInAnimationPosition = 0.5f;
    public SoundInfoData destroyStructureSound;
    /// <summary>
    /// Controls whether a PSITower may be picked for demolition and whether it is only picked once
    /// no other eligible structure remains. The radius prefers structures within that horizontal
    /// distance of the dragon.
    /// </summary>
    public bool destroysPSITower = true;
    public bool destroysPSITowerLast = true;
    public float mandatoryDestructionRadius = 50f;

    /// <summary>
    /// Fear duration given to each scared creature, randomized by the deviation. It is applied once
    /// the roar animation passes roarFearSpawnAnimationPosition.
    /// </summary>
    public float roarFearDuration = 3f;
    public float roarFearDurationDeviation = 0.2f;
    public float roarFearSpawnAnimationPosition = 0.5f;
    public SoundInfoData roarSound;
    /// <summary>
    /// Normalized roar animation time after which the roar sound starts; it plays at most once per
    /// roar.
    /// </summary>
    public float roarSoundStartPositionInAnimation;

    public SoundInfoData attackMusic;
    public SequenceSoundControllerComponent musicController;

    public SoundInfoData wingsFlappingSound;

    public SoundInfoDataCollection idleSounds;
    public float idleSoundIntervalTime = 5f;

    public Transform soundPosition;
    
    public Material onSelectedAdditionalMaterial;

    public GameObject deathPrefab;
    public GameObjectsActivation activateOnDeath;

    public Transform tower;

    /// <summary>
    /// The ignition points start creeping fire in towerFireRegion during the ignite animation.
    /// Breath is on between the start and stop positions, and ignition happens once at the ignition
    /// position.
    /// </summary>
    public CreepRegionComponent towerFireRegion;
    public Transform[] towerFireRegionIgnitionPositions;
    public float towerFireRegionIgnitionBreathStartInAnimationPosition = 0.4f;
    public float towerFireRegionIgnitionBreathStopInAnimationPosition = 0.6f;
    public float towerFireRegionIgnitionInAnimationPosition = 0.5f;

    /// <summary>
    /// Each watering plays up to sipCountPerWatering drink cycles. Each cycle requests at most
    /// energyPerSip stamina and healthPerSip health, capped at what is missing. Drinking can end
    /// early on restored stamina or on accumulated damage.
    /// </summary>
    public int sipCountPerWatering = 3;
    public int energyPerSip = 25;
    public Transform[] wateringPlaces;
    public int healthPerSip;
    public bool stopWatteringWhenEnergyRestored;
    public bool interruptDrinkingOnDamage = true;
    public int interruptDrinkingOnDamageAccumulation = 100;
    public SoundInfoData drinkingSound;

    /// <summary>
    /// Radii of the turning circles at the start and end of each flight path. The pathCheck values
    /// set the sampling step and the downward sphere cast used to lift the path over obstacle
    /// layers.
    /// </summary>
    public float startRadius = 8f;
    public float destinationRadius = 8f;
    public float flightSpeed = 10f;
    public float fastFlightSpeed = 20f;
    public float acceleration = 3f;
    public float pathCheckSegmentLength = 1f;
    public float pathCheckRaycastHeight = 100f;
    public float pathCheckRaySphereRadius = 5f;
    public LayerMask obstacles;

    /// <summary>
    /// Yaw rate in degrees per second, cycled over the curve's own key range while circling.
    /// circlingDuration is the total time spent circling before returning.
    /// </summary>
    public AnimationCurve circlingAngularSpeed = AnimationCurve.Linear(0, 0, 5, 20);
    public float circlingDuration = 40f;

    /// <summary>
    /// Candidate attacks evaluated at the end of an idle period. difficultyLevelData is indexed by
    /// the game's difficulty level, and levels past the end use the last entry.
    /// </summary>
    public AttackOccurence[] attacksOccurences;
    public DifficultyLevelData[] difficultyLevelData;

    #endregion

    #region IStamina

    public event EventHandler<ValueChangedEventArgs<float>> StaminaChanged;
    public event EventHandler<ValueChangedEventArgs<bool>> IsExhaustedChanged;
    public event EventHandler<ValueChangedEventArgs<float>> MaxStaminaChanged;

    private float maxStamina;

    public bool IsInNeedForRest
    {
        get
        {
            return MaxStamina >= Stamina;
        }
    }

    /// <summary>
    /// Changed only by the Stamina setter, and initialized in Awake.
    /// </summary>
    public bool IsExhausted { get; protected set; }
    public bool IsRested { get { return Stamina >= MaxStamina; } }

    /// <summary>
    /// Raises MaxStaminaChanged only on a real change. It does not re-clamp the current stamina;
    /// the clamp applies on the next Stamina write.
    /// </summary>
    public float MaxStamina
    {
        get
        {
            return maxStamina;
        }
        set
        {
            if (value == maxStamina)
            {
                return;
            }

            maxStamina = value;

            if (MaxStaminaChanged != null)
            {
                MaxStaminaChanged(this, new ValueChangedEventArgs<float>(maxStamina));
            }
        }
    }
    /// <summary>
    /// Clamps to [0, MaxStamina] and returns without events when the clamped value equals the
    /// stored one. Otherwise it updates the progress binding, raises StaminaChanged, and then
    /// recomputes exhaustion as stamina exactly zero. Example: MaxStamina 100, stamina 10, a write
    /// of -5 clamps to 0, so IsExhausted flips to true and the exhausted message is broadcast. The
    /// broadcast happens only when the flag flips.
    /// </summary>
    public float Stamina
    {
        get
        {
            return stamina;
        }
        set
        {
            value = Mathf.Clamp(value, 0f, MaxStamina);
            if (stamina == value)
            {
                return;
            }

            stamina = value;
            OnStaminaChanged();

            if (StaminaChanged != null)
            {
                StaminaChanged(this, new ValueChangedEventArgs<float>(stamina));
            }

            bool isExausted = Stamina == 0f;

            if (IsExhausted != isExausted)
            {
                IsExhausted = isExausted;

                if (IsExhaustedChanged != null)
                {
                    IsExhaustedChanged(this, new ValueChangedEventArgs<bool>(isExausted));
                }

                Messenger.Broadcast<CharacterValueChangedMessage<bool>>(MessangerMessage.CharacterIsExhaustedChanged, new CharacterValueChangedMessage<bool>(DragonCharacter, isExausted));
            }
        }
    }

    /// <summary>
    /// Keeps the stamina progress bar binding in step with the stored value.
    /// </summary>
    private void OnStaminaChanged()
    {
        StaminaProgress.CurrentValue = Stamina;
    }

    #endregion

    #region IHealth

    /// <summary>
    /// True only at exactly zero, which the clamping Health setter makes reachable. FixedUpdate
    /// switches to the Death state whenever this holds.
    /// </summary>
    public bool IsDead
    {
        get
        {
            return Health == 0f;
        }
    }

    public bool IsHealthy { get; protected set; }

    private float maxHealth;

    /// <summary>
    /// Raises MaxHealthChanged only on a real change and leaves the current health untouched.
    /// </summary>
    public float MaxHealth
    {
        get
        {
            return maxHealth;
        }
        set
        {
            if (value == maxHealth)
            {
                return;
            }

            maxHealth = value;

            if (MaxHealthChanged != null)
            {
                MaxHealthChanged(this, new ValueChangedEventArgs<float>(maxHealth));
            }
        }
    }

    /// <summary>
    /// Clamps to [0, MaxHealth], returns silently when unchanged, then updates the bar, raises
    /// HealthChanged and recomputes IsHealthy. Example: MaxHealth 150 and a write of 170 stores
    /// 150, which makes IsHealthy true if it was false.
    /// </summary>
    public float Health
    {
        get
        {
            return health;
        }
        set
        {
            value = Mathf.Clamp(value, 0f, MaxHealth);
            if (health == value)
            {
                return;
            }

            health = value;
            OnHealthChanged();

            if (HealthChanged != null)
            {
                HealthChanged(this, new ValueChangedEventArgs<float>(health));
            }

            bool isHealthy = Health >= MaxHealth;

            if (IsHealthy != isHealthy)
            {
                IsHealthy = isHealthy;

                if (IsHealthyChanged != null)
                {
                    IsHealthyChanged(this, new ValueChangedEventArgs<bool>(isHealthy));
                }
            }
        }
    }

    /// <summary>
    /// A constant false; nothing in this class computes a recovery need.
    /// </summary>
    public bool IsInNeedForRecovery
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Keeps the health progress bar binding in step with the stored value.
    /// </summary>
    private void OnHealthChanged()
    {
        HealthProgress.CurrentValue = Health;
    }

    public event EventHandler<ValueChangedEventArgs<float>> HealthChanged;
    public event EventHandler<ValueChangedEventArgs<bool>> IsHealthyChanged;
    public event EventHandler<ValueChangedEventArgs<float>> MaxHealthChanged;

    #endregion

    #region Private fields

    /// <summary>
    /// Written only through SetByPassReadOnly in this class and exposed read-only through
    /// IsBreathing and IsTornading. Their ValueChanged handlers, hooked in Start, switch particles
    /// and sounds.
    /// </summary>
    private ValueObject<bool> isBreathing = new ValueObject<bool>(null, false);
    private ValueObject<bool> isTornading = new ValueObject<bool>(null, false);

    /// <summary>
    /// Mirrors the last value pushed to the segments, so SetSegmentsEnabled only touches them on a
    /// change.
    /// </summary>
    private bool isEnabled = true;

    /// <summary>
    /// Incremented before use, so the first watering trip goes to index 1, or to index 0 when only
    /// one place exists.
    /// </summary>
    private int targetPlaceIndex;

    /// <summary>
    /// Ensures one timeline GameEvent per idle period; it is cleared when the idle period ends.
    /// </summary>
    private bool timelineEventAdded;

    /// <summary>
    /// Starts as Watering so that the first idle period ends by trying an attack.
    /// </summary>
    private DragonState previousAfterIdleState = DragonState.Watering;

    #endregion

    private SoundInfo DragonTornadingSoundInfo { get; set; }
    private SoundInfo AttackMusicSoundInfo { get; set; }
    private SoundInfo WingsFlappingSoundInfo { get; set; }

    /// <summary>
    /// Created lazily in UpdateIdling on first use.
    /// </summary>
    public Interval IdleSoundInterval { get; set; }

    public DetailedProgressBinding HealthProgress { get; protected set; }

    public DetailedProgressBinding StaminaProgress { get; protected set; }

    #region Animations

    private Animation DragonAnimation { get { return dragonAnimation; } }

    private AnimationState BaseAnimState { get; set; }

    private AnimationState IdleAnimState { get; set; }

    private AnimationState FlyAnimState { get; set; }

    private AnimationState FlyBreathingAnimState { get; set; }

    private AnimationState FireballStrikeAnimState { get; set; }

    private AnimationState LandAnimState { get; set; }

    private AnimationState StartAnimState { get; set; }

    private AnimationState IdleTowerAnimState { get; set; }

    private AnimationState RoarTowerAnimState { get; set; }

    private AnimationState WingsFlapTowerAnimState { get; set; }

    private AnimationState IgniteTowerRegionAnimState { get; set; }

    private AnimationState LandTowerAnimState { get; set; }

    private AnimationState StartTowerAnimState { get; set; }

    private AnimationState DrinkAnimState { get; set; }

    private AnimationState DeathAnimState { get; set; }

    private AnimationState DestroyStructureAnimState { get; set; }

    #endregion

    private DragonState CurrentDragonState { get; set; }

    private IAnimationControllerBlender BlendAndPlayIdle { get; set; }

    /// <summary>
    /// Launch point and direction measured in Awake with the dragon at the origin and unrotated.
    /// They are in the dragon's own frame at the launch pose and are used to offset the fireball
    /// pass.
    /// </summary>
    private Vector3 BaseFireballGenerationPos { get; set; }
    private Vector3 BaseFireballGenerationForward { get; set; }

    private IValueObject<bool> IsSelected { get; set; }

    public ICharacter DragonCharacter { get { return characterMainSegment.Character; } }

    /// <summary>
    /// Filled in Start from every ICharacterComponent below this object. It is read each
    /// FixedUpdate and by the breath collision handler.
    /// </summary>
    private ICharacter[] CharacterSegments { get; set; }

    /// <summary>
    /// Seconds accumulated from fixed steps. It drives the idle duration curve and the
    /// AttackOccurence time condition.
    /// </summary>
    private float CurrentTime { get; set; }

    private IVector3 SoundPosition { get; set; }

    /// <summary>
    /// Average haste minus average slow over all segments, plus one. It scales every animation
    /// speed and the flight and tornado clocks.
    /// </summary>
    private float CurrentSpeedRatio { get; set; }

    /// <summary>
    /// Selects the tower variants of the idle, start and land animations and suppresses the
    /// altitude curves. A flight clears it when it begins and sets it to its targetIsTower value on
    /// arrival.
    /// </summary>
    private bool IsOnTower { get; set; }
    private bool TargetIsTower { get; set; }
    
    private Vector3 TargetPosition { get; set; }
    private Quaternion TargetOrientation { get; set; }

    /// <summary>
    /// IdleDurationInterval is re-armed at the end of each idle period. SecondaryIdleTowerInterval
    /// paces the random secondary idle clips while on the tower.
    /// </summary>
    private Interval IdleDurationInterval { get; set; }
    private Interval SecondaryIdleTowerInterval { get; set; }

    private IValueObject<bool> IsBreathing
    {
        get
        {
            return isBreathing;
        }
    }

    private IValueObject<bool> IsTornading
    {
        get
        {
            return isTornading;
        }
    }

    private DifficultyLevelData CurrentDifficultyLevelData { get; set; }

    /// <summary>
    /// Clamps the difficulty level to the last configured entry. Example: with three entries, level
    /// 5 reads index 2. An empty array makes the index -1, as does a negative level, and then the
    /// defaults with both ratios 1 are returned.
    /// </summary>
    private DifficultyLevelData GetCurrentDifficultyLevelData()
    {
        int difficultyLevel = GameRoot.Instance.DifficultyLevelManager.DifficultyLevel;
        int dataIndex = Mathf.Min(difficultyLevelData.Length - 1, difficultyLevel);
        if (dataIndex >= 0)
        {
            return difficultyLevelData[dataIndex];
        }
        return DifficultyLevelData.Default();
    }

    private void Awake()
    {
        // Read first because the idle interval and the health scaling below depend on it.
        CurrentDifficultyLevelData = GetCurrentDifficultyLevelData();

        if (characterMainSegment == null)
        {
            throw new NullReferenceException("characterMainSegment");
        }

        IdleDurationInterval = new Interval(idleDurationTime.Evaluate(idleDurationTime.Evaluate(0f)) * CurrentDifficultyLevelData.idleDurationRatio);
        // Picks a random point on the curve's time range so the first secondary idle gap varies.
        SecondaryIdleTowerInterval = new Interval(secondaryIdleTowerIntervalTime.Evaluate(UnityEngine.Random.value * secondaryIdleTowerIntervalTime.keys.Last().time));

        CurrentSpeedRatio = 1f;

        // Registers this component as the destroyable part of its game object.
        DestroyableObjectComponent.AddToTarget(gameObject, this);

        IsSelected = new ValueObject<bool>(this, false);
        IsSelected.ValueChanged += IsSelected_Changed;

        if (onSelectedAdditionalMaterial == null)
        {
            throw new NullReferenceException("onSelectedAdditionalMaterial");
        }
        if (dragonRenderer == null)
        {
            throw new NullReferenceException("dragonRenderer");
        }

        if (dragonAnimation == null)
        {
            throw new NullReferenceException("dragonAnimation");
        }
        if (dragonBreath == null)
        {
            throw new NullReferenceException("dragonBreath");
        }

        if (soundPosition == null)
        {
            throw new NullReferenceException("soundPosition");
        }

        // Sound sources follow this transform through the wrapper, so positioned sounds move with
        // the dragon.
        SoundPosition = new Vector3Transform(soundPosition);

        if (baseAnimClip == null)
        {
            throw new NullReferenceException("baseAnimClip");
        }
        // Each clip is added to the Animation component if missing, and its state is cached. The
        // state is left disabled at weight zero so nothing plays until a handler cross-fades to
        // it. The same pattern repeats for every clip below.
        AnimationUtils.AddAnimationClipWhenDifferentOrMissing(DragonAnimation, baseAnimClip);
        BaseAnimState = DragonAnimation[baseAnimClip.name];
        // Idle, fly and fly-breathing loop. One-shot clips use ClampForever so they hold their
        // last frame and stay enabled while handlers wait for normalizedTime to reach 1.
        BaseAnimState.wrapMode = WrapMode.Loop;
        BaseAnimState.weight = 0f;
        BaseAnimState.enabled = false;

        if (idleAnimClip == null)
        {
            throw new NullReferenceException("idleAnimClip");
        }
        AnimationUtils.AddAnimationClipWhenDifferentOrMissing(DragonAnimation, idleAnimClip);
        IdleAnimState = DragonAnimation[idleAnimClip.name];
        IdleAnimState.wrapMode = WrapMode.Loop;
        IdleAnimState.weight = 0f;
        IdleAnimState.enabled = false;

        if (flyAnimClip == null)
        {
            throw new NullReferenceException("flyAnimClip");
        }
        AnimationUtils.AddAnimationClipWhenDifferentOrMissing(DragonAnimation, flyAnimClip);
        FlyAnimState = DragonAnimation[flyAnimClip.name];
        FlyAnimState.wrapMode = WrapMode.Loop;
        FlyAnimState.weight = 0f;
        FlyAnimState.enabled = false;

        if (flyBreathingClip == null)
        {
            throw new NullReferenceException("flyBreathingAnimClip");
        }
        AnimationUtils.AddAnimationClipWhenDifferentOrMissing(DragonAnimation, flyBreathingClip);
        FlyBreathingAnimState = DragonAnimation[flyBreathingClip.name];
        FlyBreathingAnimState.wrapMode = WrapMode.Loop;
        FlyBreathingAnimState.weight = 0f;
        FlyBreathingAnimState.enabled = false;

        if (fireballStrikeClip == null)
        {
            throw new NullReferenceException("fireballStrikeClip");
        }
        AnimationUtils.AddAnimationClipWhenDifferentOrMissing(DragonAnimation, fireballStrikeClip);
        FireballStrikeAnimState = DragonAnimation[fireballStrikeClip.name];
        FireballStrikeAnimState.wrapMode = WrapMode.ClampForever;
        FireballStrikeAnimState.weight = 0f;
        FireballStrikeAnimState.enabled = false;

        if (landAnimClip == null)
        {
            throw new NullReferenceException("landAnimClip");
        }
        AnimationUtils.AddAnimationClipWhenDifferentOrMissing(DragonAnimation, landAnimClip);
        LandAnimState = DragonAnimation[landAnimClip.name];
        LandAnimState.wrapMode = WrapMode.ClampForever;
        LandAnimState.weight = 0f;
        LandAnimState.enabled = false;

        if (startAnimClip == null)
        {
            throw new NullReferenceException("startAnimClip");
        }
        AnimationUtils.AddAnimationClipWhenDifferentOrMissing(DragonAnimation, startAnimClip);
        StartAnimState = DragonAnimation[startAnimClip.name];
        StartAnimState.wrapMode = WrapMode.ClampForever;
        StartAnimState.weight = 0f;
        StartAnimState.enabled = false;

        if (idleTowerAnimClip == null)
        {
            throw new NullReferenceException("idleTowerAnimClip");
        }
        AnimationUtils.AddAnimationClipWhenDifferentOrMissing(DragonAnimation, idleTowerAnimClip);
        IdleTowerAnimState = DragonAnimation[idleTowerAnimClip.name];
        IdleTowerAnimState.wrapMode = WrapMode.Loop;
        IdleTowerAnimState.weight = 0f;
        IdleTowerAnimState.enabled = false;

        if (roarTowerAnimClip == null)
        {
            throw new NullReferenceException("roarTowerAnimClip");
        }
        AnimationUtils.AddAnimationClipWhenDifferentOrMissing(DragonAnimation, roarTowerAnimClip);
        RoarTowerAnimState = DragonAnimation[roarTowerAnimClip.name];
        RoarTowerAnimState.wrapMode = WrapMode.ClampForever;
        RoarTowerAnimState.weight = 0f;
        RoarTowerAnimState.enabled = false;

        if (igniteTowerRegionClip == null)
        {
            throw new NullReferenceException("igniteTowerRegionClip");
        }
        AnimationUtils.AddAnimationClipWhenDifferentOrMissing(DragonAnimation, igniteTowerRegionClip);
        IgniteTowerRegionAnimState = DragonAnimation[igniteTowerRegionClip.name];
        IgniteTowerRegionAnimState.wrapMode = WrapMode.ClampForever;
        IgniteTowerRegionAnimState.weight = 0f;
        IgniteTowerRegionAnimState.enabled = false;

        if (wingsFlapTowerClip == null)
        {
            throw new NullReferenceException("wingsFlapTowerClip");
        }
        AnimationUtils.AddAnimationClipWhenDifferentOrMissing(DragonAnimation, wingsFlapTowerClip);
        WingsFlapTowerAnimState = DragonAnimation[wingsFlapTowerClip.name];
        // PingPong keeps the wing flap going back and forth for the whole tornado attack.
        WingsFlapTowerAnimState.wrapMode = WrapMode.PingPong;
        WingsFlapTowerAnimState.weight = 0f;
        WingsFlapTowerAnimState.enabled = false;

        if (landTowerAnimClip == null)
        {
            throw new NullReferenceException("landTowerAnimClip");
        }
        AnimationUtils.AddAnimationClipWhenDifferentOrMissing(DragonAnimation, landTowerAnimClip);
        LandTowerAnimState = DragonAnimation[landTowerAnimClip.name];
        LandTowerAnimState.wrapMode = WrapMode.ClampForever;
        LandTowerAnimState.weight = 0f;
        LandTowerAnimState.enabled = false;

        if (startTowerAnimClip == null)
        {
            throw new NullReferenceException("startTowerAnimClip");
        }
        AnimationUtils.AddAnimationClipWhenDifferentOrMissing(DragonAnimation, startTowerAnimClip);
        StartTowerAnimState = DragonAnimation[startTowerAnimClip.name];
        StartTowerAnimState.wrapMode = WrapMode.ClampForever;
        StartTowerAnimState.weight = 0f;
        StartTowerAnimState.enabled = false;
        
        if (drinkAnimClip == null)
        {
            throw new NullReferenceException("drinkAnimClip");
        }
        AnimationUtils.AddAnimationClipWhenDifferentOrMissing(DragonAnimation, drinkAnimClip);
        DrinkAnimState = DragonAnimation[drinkAnimClip.name];
        DrinkAnimState.wrapMode = WrapMode.ClampForever;
        DrinkAnimState.weight = 0f;
        DrinkAnimState.enabled = false;

        if (deathAnimClip == null)
        {
            throw new NullReferenceException("deathAnimClip");
        }
        AnimationUtils.AddAnimationClipWhenDifferentOrMissing(DragonAnimation, deathAnimClip);
        DeathAnimState = DragonAnimation[deathAnimClip.name];
        DeathAnimState.wrapMode = WrapMode.ClampForever;
        DeathAnimState.weight = 0f;
        DeathAnimState.enabled = false;

        if (destroyStructureAnimClip == null)
        {
            throw new NullReferenceException("destroyStructureAnimClip");
        }
        AnimationUtils.AddAnimationClipWhenDifferentOrMissing(DragonAnimation, destroyStructureAnimClip);
        DestroyStructureAnimState = DragonAnimation[destroyStructureAnimClip.name];
        DestroyStructureAnimState.wrapMode = WrapMode.ClampForever;
        DestroyStructureAnimState.weight = 0f;
        DestroyStructureAnimState.enabled = false;

        // The serialized starting values become the maximums, so the dragon starts full.
        MaxStamina = Stamina;
        IsExhausted = false;

        // Writes the field directly because MaxHealth is still zero here and the setter would
        // clamp the scaled value to 0. Example: 100 with healthRatio 1.5 becomes 150, and
        // MaxHealth is then set to 150.
        health = health * CurrentDifficultyLevelData.healthRatio;

        MaxHealth = Health;
        IsHealthy = true;

        // The bindings are created only after maximums are known, then synced with the current
        // values.
        HealthProgress = new DetailedProgressBinding(Health, MaxHealth);
        OnHealthChanged();

        StaminaProgress = new DetailedProgressBinding(Stamina, MaxStamina);
        OnStaminaChanged();

        if (closeCharactersRegion == null)
        {
            throw new NullReferenceException("closeCharactersRegion");
        }
        if (breathParticleCollisionWithCharacter == null)
        {
            throw new NullReferenceException("attackParticleCollisionWithCharacter");
        }
        // Each breath particle hit routes to AttackParticle_CollidedWithCharacter.
        breathParticleCollisionWithCharacter.CollidedWithCharacter += AttackParticle_CollidedWithCharacter;

        if (fireballGenerationTransform == null)
        {
            throw new NullReferenceException("fireballGenerationTransform");
        }
        // Temporarily moves the dragon to the origin with no rotation and samples the strike
        // animation at the launch time. The generation transform's position and forward are then
        // read in the dragon's own frame. Afterwards the animation is stopped and resampled, and
        // the real pose is restored.
        Vector3 tempPosition = transform.position;
        Quaternion tempRotation = transform.rotation;
        transform.position = Vector3.zero;
        transform.rotation = Quaternion.identity;
        DragonAnimation.Play(FireballStrikeAnimState.name);
        FireballStrikeAnimState.normalizedTime = fireballLaunchPositionInAnimation;
        DragonAnimation.Sample();
        BaseFireballGenerationPos = fireballGenerationTransform.position;
        BaseFireballGenerationForward = fireballGenerationTransform.forward;
        DragonAnimation.Stop();
        DragonAnimation.Sample();
        transform.position = tempPosition;
        transform.rotation = tempRotation;

        // Each looping or music SoundInfo is built only when a sound name is configured. The
        // related play paths test these for null and skip sound when unset.
        if (attackMusic.soundName != SoundName._none)
        {
            AttackMusicSoundInfo = new SoundInfo(attackMusic, true);
        }

        if (wingsFlappingSound.soundName != SoundName._none)
        {
            WingsFlappingSoundInfo = new SoundInfo(wingsFlappingSound, false);
            WingsFlappingSoundInfo.Loop = true;
            WingsFlappingSoundInfo.Position = SoundPosition;
        }

        if (dragonTornadingSound.soundName != SoundName._none)
        {
            DragonTornadingSoundInfo = new SoundInfo(dragonTornadingSound, false);
            DragonTornadingSoundInfo.Loop = true;
            DragonTornadingSoundInfo.Position = SoundPosition;
        }
    }

    private void Start()
    {
        // Localization happens here, after Awake, and the result is used for the orders menu
        // below.
        if (!string.IsNullOrEmpty(displayNameKey))
        {
            displayName = GameRoot.Instance.TextManager.GetText(displayNameKey);
        }

        // Segments are collected after Awake so that their character models exist when their
        // values are pinned.
        InitializeCharacterSegments();

        var menuModelProvider = gameObject.AddComponent<DragonOrdersMenuModelProviderComponent>();
        menuModelProvider.Initialize(this, displayName);

        Messenger.AddListener<ValueChangedMessage<GameObject>>(MessangerMessage.SelectedObjectChanged, SelectedObject_Changed);

        // Subscribing and then calling the update once syncs particles and sounds with the initial
        // false values.
        IsBreathing.ValueChanged += IsBreathing_ValueChanged;
        UpdateBreathingState();

        IsTornading.ValueChanged += IsTornading_ValueChanged;
        UpdateTornadingState();

        // The dragon starts perched on its tower and idling.
        IsOnTower = true;
        CurrentDragonState = DragonState.Idling;
    }

    private ISoundData AttackMusicSoundData { get; set; }

    /// <summary>
    /// Starts the attack music. A music controller, when assigned, takes it over. Otherwise any
    /// still-playing previous music fades out over one second before a new instance starts, with
    /// its lifetime tied to the dragon.
    /// </summary>
    private void PlayAttackMusic()
    {
        if (AttackMusicSoundInfo == null)
        {
            return;
        }

        if (musicController != null)
        {
            AttackMusicSoundData = musicController.PlaySoundNow(AttackMusicSoundInfo, 1f);
        }
        else
        {
            if (AttackMusicSoundData != null && AttackMusicSoundData.IsDestroyed == false)
            {
                DimnishSoundTask dimnishSoundTask = new DimnishSoundTask(AttackMusicSoundData, 1f, true);
                GameRoot.Instance.TaskManager.Add(dimnishSoundTask);
            }
            AttackMusicSoundData = GameRoot.Instance.SoundManager.PlaySound(AttackMusicSoundInfo);
            AddSoundToControlled(AttackMusicSoundData);
        }
    }

    private void AttackParticle_CollidedWithCharacter(object sender, ParticleCollisionWithCharacterEventComponent.ParticleCollisionWithCharacterEventArgs e)
    {
        // Breath hitting the dragon's own segments is ignored.
        if (CharacterSegments.Contains(e.Character))
        {
            return;
        }

        if (e.Character.CharacterModel.burnImmune)
        {
            return;
        }

        // Damage is applied even when the character is already burning; only the burn itself is
        // skipped for burning characters.
        var statusAI = e.Character.AgentAI as IStatusAI;
        statusAI.SufferDamage(DragonCharacter, breathDamagePerFireParticle);

        if (e.Character.CharacterModel.IsBurning.Value)
        {
            return;
        }

        // The burn target is searched upward from the character's agent root, and the burn is
        // applied with the given damage per second and duration from the dragon's position.
        var burnedComponent = e.Character.AgentRoot.transform.FindComponentUp<BurnSpellTargetComponent>();
        if (burnedComponent != null && burnedComponent.BurnSpellTarget != null)
        {
            burnedComponent.BurnSpellTarget.Burn(new BurnSpellData(0f, incinerationDamagePerSecond, incinerationDuration, 0f), new Vector3Wrapper(transform.position));
        }
    }

    private void IsBreathing_ValueChanged(object sender, ValueChangedEventArgs<bool> e)
    {
        UpdateBreathingState();
    }

    private ISoundData BreathingSoundData { get; set; }

    /// <summary>
    /// Particle emission follows IsBreathing. A looping breath sound starts only if none is
    /// playing, and on stop it fades out over one second while the reference is cleared so the next
    /// breath starts a new one.
    /// </summary>
    private void UpdateBreathingState()
    {
        ParticleUtils.SetEmmisionEnabled(dragonBreath, IsBreathing.Value, true);

        if (IsBreathing.Value)
        {
            if (breathSound.soundName != SoundName._none && BreathingSoundData == null)
            {
                SoundInfo breathSoundInfo = new SoundInfo(breathSound);
                breathSoundInfo.Loop = true;
                breathSoundInfo.Position = SoundPosition;
                BreathingSoundData = GameRoot.Instance.SoundManager.PlaySound(breathSoundInfo);
                AddSoundToControlled(BreathingSoundData);
            }
        }
        else
        {
            if (BreathingSoundData != null)
            {
                DimnishSoundTask dimnishSoundTask = new DimnishSoundTask(BreathingSoundData, 1f, true);
                GameRoot.Instance.TaskManager.Add(dimnishSoundTask);
                BreathingSoundData = null;

            }
        }
    }

    private void IsTornading_ValueChanged(object sender, ValueChangedEventArgs<bool> e)
    {
        UpdateTornadingState();
    }

    private ISoundData DragonTornadingSoundData { get; set; }

    private void UpdateTornadingState()
    {
        // All tornado effect emitters follow IsTornading. The looping sound starts only when none
        // is alive and fades out when tornading stops.
        foreach (Transform dragonTornadoEffect in dragonTornadoEffects)
        {
            ParticleUtils.SetEmmisionEnabled(dragonTornadoEffect, IsTornading.Value, true);
        }

        if (DragonTornadingSoundInfo != null)
        {
            if (IsTornading.Value)
            {
                if (DragonTornadingSoundData == null || DragonTornadingSoundData.IsDestroyed)
                {
                    DragonTornadingSoundData = GameRoot.Instance.SoundManager.PlaySound(DragonTornadingSoundInfo);
                    AddSoundToControlled(DragonTornadingSoundData);
                }
            }
            else
            {
                if (DragonTornadingSoundData != null)
                {
                    DimnishSoundTask dimnishSoundTask = new DimnishSoundTask(DragonTornadingSoundData, 1f, true);
                    GameRoot.Instance.TaskManager.Add(dimnishSoundTask);

                    DragonTornadingSoundData.Destroy();
                }
            }
        }
    }

    /// <summary>
    /// Every selection message recomputes the flag, so selecting any other object deselects the
    /// dragon.
    /// </summary>
    private void SelectedObject_Changed(ValueChangedMessage<GameObject> message)
    {
        IsSelected.Value = message.Value == gameObject;
    }

    private void IsSelected_Changed(object sender, ValueChangedEventArgs<bool> args)
    {
        if (args.Value)
        {
            ShowSelectionIndication();
        }
        else
        {
            HideSelectionIndication();
        }
    }

    /// <summary>
    /// Adds the highlight material to the end of the renderer's shared material list; hiding
    /// removes it again.
    /// </summary>
    private void ShowSelectionIndication()
    {
        if (dragonRenderer != null)
        {
            dragonRenderer.sharedMaterials = dragonRenderer.sharedMaterials.PushLast(onSelectedAdditionalMaterial);
        }
    }

    private void HideSelectionIndication()
    {
        if (dragonRenderer != null)
        {
            dragonRenderer.sharedMaterials = dragonRenderer.sharedMaterials.RemoveAll(onSelectedAdditionalMaterial);
        }
    }

    /// <summary>
    /// Builds the segment list, pins each segment's health and stamina at half its maximum and
    /// groups the segments with this component in one DestroyableComposition. Values are set before
    /// the Changing handlers are attached, so the initial writes are not forwarded into the dragon.
    /// </summary>
    private void InitializeCharacterSegments()
    {
        var collectionOfSegments = transform.FindComponentsDown<ICharacterComponent>();
        CharacterSegments = collectionOfSegments.ConvertAll(x => x.Character).ToArray();

        var destroyableComposition = new DestroyableComposition();
        destroyableComposition.Add(this);

        foreach (ICharacter characterSegment in CharacterSegments)
        {
            characterSegment.CharacterModel.Health = characterSegment.CharacterModel.MaxHealth * 0.5f;
            characterSegment.CharacterModel.HealthChanging += Segment_HealthChanging;
            characterSegment.CharacterModel.Stamina = characterSegment.CharacterModel.MaxStamina * 0.5f;
            characterSegment.CharacterModel.StaminaChanging += Segment_StaminaChanging;

            destroyableComposition.Add(characterSegment);
        }
    }

    /// <summary>
    /// Keeps the segment's health at half its maximum and forwards the attempted change to the
    /// dragon. Example: segment MaxHealth 200 is held at 100. A hit that would set 80 gives a diff
    /// of -20; the segment value is reset to 100 and the dragon's Health drops by 20.
    /// </summary>
    private void Segment_HealthChanging(object sender, ValueChangingEventArgs<float> args)
    {
        float diff = args.Value - ((AnimalModelComponent)sender).Health;
        args.Value = ((AnimalModelComponent)sender).MaxHealth * 0.5f;

        Health += diff;
    }

    /// <summary>
    /// The same redirection for stamina, so segment stamina changes land in the dragon's Stamina.
    /// </summary>
    private void Segment_StaminaChanging(object sender, ValueChangingEventArgs<float> args)
    {
        float diff = args.Value - ((AnimalModelComponent)sender).Stamina;
        args.Value = ((AnimalModelComponent)sender).MaxStamina * 0.5f;

        Stamina += diff;
    }

    /// <summary>
    /// Skips the loop when the requested value matches the last one applied.
    /// </summary>
    private void SetSegmentsEnabled(bool enabled)
    {
        if (enabled == isEnabled)
        {
            return;
        }

        isEnabled = enabled;

        foreach (ICharacter characterSegment in CharacterSegments)
        {
            characterSegment.Enabled = enabled;
        }
    }

    private void SetFlyingTargetToTower()
    {
        TargetIsTower = true;
        TargetPosition = tower.position;
        TargetOrientation = tower.rotation;
    }

    /// <summary>
    /// Advances cyclically through the watering places and aims at the next place's position and
    /// rotation.
    /// </summary>
    private void SetFlyingTargetToNextWateringPlace()
    {
        targetPlaceIndex++;
        if (targetPlaceIndex >= wateringPlaces.Length)
        {
            targetPlaceIndex = 0;
        }

        TargetIsTower = false;
        TargetPosition = wateringPlaces[targetPlaceIndex].position;
        TargetOrientation = wateringPlaces[targetPlaceIndex].rotation;
    }

    private ISoundData WingsFlappingSoundData { get; set; }

    DragonState PreviousDragonState { get; set; }

    /// <summary>
    /// Shared with every flight iterator. An iterator's arguments are fixed when it is created, so
    /// the frame delta is passed through this object instead.
    /// </summary>
    private EnumeratorMoveNextContext updateContext = new EnumeratorMoveNextContext();

    private void FixedUpdate()
    {
        float dTime = Time.fixedDeltaTime;

        CurrentTime += dTime;

        // The wing sound follows FlyAnimState. It starts when the fly animation becomes enabled
        // and fades out over one second when it is disabled.
        if (WingsFlappingSoundInfo != null)
        {
            if (FlyAnimState.enabled && WingsFlappingSoundData == null)
            {
                WingsFlappingSoundData = GameRoot.Instance.SoundManager.PlaySound(WingsFlappingSoundInfo);
                AddSoundToControlled(WingsFlappingSoundData);
            }
            if (!FlyAnimState.enabled && WingsFlappingSoundData != null)
            {
                DimnishSoundTask dimnishSoundTask = new DimnishSoundTask(WingsFlappingSoundData, 1f, true);
                GameRoot.Instance.TaskManager.Add(dimnishSoundTask);

                WingsFlappingSoundData = null;
            }
        }

        // Sums slow and haste values over the segments, then divides by the total segment count,
        // not by the number of affected segments.
        float totalSlowValue = 0f;
        int slowCount = 0;
        float totalHasteValue = 0f;
        int hasteCount = 0;

        foreach (var characterSegment in CharacterSegments)
        {
            if (characterSegment.CharacterModel.IsSlowed.Value)
            {
                slowCount++;
                totalSlowValue += characterSegment.CharacterModel.SlowValue;
            }
            if (characterSegment.CharacterModel.IsHasted.Value)
            {
                hasteCount++;
                totalHasteValue += characterSegment.CharacterModel.HasteValue;
            }
        }
        int segmantsAmount = CharacterSegments.Length;
        // Example: four segments, two slowed by 0.3 each, none hasted, gives 1 - 0.6/4 = 0.85. A
        // zero count skips its division, so an empty segment list gives 1.
        float speedRatio =
            1f
            + (hasteCount > 0 ? totalHasteValue / segmantsAmount : 0f)
            - (slowCount > 0 ? totalSlowValue / segmantsAmount : 0f);

        // Animation speeds are rewritten only when the ratio changes. Secondary idle clips get the
        // same speed.
        if (CurrentSpeedRatio != speedRatio)
        {
            CurrentSpeedRatio = speedRatio;

            IdleAnimState.speed = speedRatio;
            FlyAnimState.speed = speedRatio;
            FlyBreathingAnimState.speed = speedRatio;
            FireballStrikeAnimState.speed = speedRatio;
            LandAnimState.speed = speedRatio;
            StartAnimState.speed = speedRatio;
            IdleTowerAnimState.speed = speedRatio;
            WingsFlapTowerAnimState.speed = speedRatio;
            IgniteTowerRegionAnimState.speed = speedRatio;
            LandTowerAnimState.speed = speedRatio;
            StartTowerAnimState.speed = speedRatio;
            DrinkAnimState.speed = speedRatio;
            foreach (AnimationWithOccurence sc in secondaryIdleTowerAnimClips)
            {
                DragonAnimation[sc.animationClip.name].speed = speedRatio;
            }
        }

        // Death overrides whatever state was active, on every step while health is zero.
        if (IsDead)
        {
            CurrentDragonState = DragonState.Death;
        }

        // Must be set before the state handler runs, since flight iterators read it on the
        // MoveNext below.
        updateContext.DTime = dTime;

        switch (CurrentDragonState)
        {
            case DragonState.IgniteTowerRegion:
                UpdateIgniteTowerRegion(dTime);
                break;
            case DragonState.Death:
                UpdateDeath(dTime);
                break;
            case DragonState.Idling:
                UpdateIdling(dTime);
                break;
            case DragonState.Flaming:
                UpdateFlaming(dTime);
                break;
            case DragonState.Watering:
                UpdateWatering(dTime);
                break;
            case DragonState.Tornading:
                UpdateTornading(dTime);
                break;
            case DragonState.DestroyStructure:
                UpdateDestroyStructure(dTime);
                break;
            case DragonState.Circling:
                UpdateCircling(dTime);
                break;
            case DragonState.Fireballing:
                UpdateFireballing(dTime);
                break;
            case DragonState.Roaring:
                UpdateRoaring(dTime);
                break;
        }
    }

    /// <summary>
    /// These iterators are shared by all states. Each handler nulls one when it ends so the next
    /// phase, or the next state, creates a fresh one.
    /// </summary>
    private IEnumerator FlyingEnumerator { get; set; }
    private IEnumerator DrinkingEnumerator { get; set; }
    private IEnumerator StartingEnumerator { get; set; }
    private IEnumerator LandingEnumerator { get; set; }

    private Interval TornadingDuration { get; set; }
    private Interval TornadoGenerationInterval { get; set; }

    /// <summary>
    /// The tornado phase plays the wing flap on the tower, turns tornado effects on and spawns
    /// tornados until the duration elapses, then returns to idling. The intervals are created on
    /// first entry.
    /// </summary>
    private void UpdateTornading(float dTime)
    {
        if (TornadingDuration == null)
        {
            TornadingDuration = new Interval(dragonTornadoGeneratingDuration);
            TornadoGenerationInterval = new Interval(dragonTornadoSpawningIntervalTime);
        }

        // While the wing flap is not yet playing, it is cross-faded in and tornading is switched
        // on.
        if (!WingsFlapTowerAnimState.enabled)
        {
            DragonAnimation.CrossFade(WingsFlapTowerAnimState.name, 0.5f);
            DragonAnimation.Sample();

            isTornading.SetByPassReadOnly(true);
        }

        // Spawning only happens when a prefab and at least one spawn place exist; the place is
        // chosen at random each time.
        if (TornadoGenerationInterval.Update(dTime * CurrentSpeedRatio) > 0)
        {
            if (dragonTornadoPrefab != null && dragonTornadoSpawnPlaces.Length > 0)
            {
                var dragonTornadoSpawnPlace = dragonTornadoSpawnPlaces.GetRandomItem();
                var dragonTornadoSpawnedGameObject = Instantiate(dragonTornadoPrefab, dragonTornadoSpawnPlace.position, dragonTornadoSpawnPlace.rotation) as GameObject;
            }
        }

        if (TornadingDuration.Update(dTime) > 0)
        {
            isTornading.SetByPassReadOnly(false);
            CurrentDragonState = DragonState.Idling;
        }
    }

    private int DestroyStructureStep { get; set; }
    private IStructure TargetedStructure { get; set; }

    /// <summary>
    /// Runs a demolition trip in steps: choose a structure and take off, fly to it, play the
    /// demolition animation, fly back, land, and return to idling. Steps are separate ifs rather
    /// than else-ifs, so when one step finishes, the next one starts in the same FixedUpdate.
    /// </summary>
    private void UpdateDestroyStructure(float dTime)
    {
        if (DestroyStructureStep == 0)
        {
            if (TargetedStructure == null)
            {
                var playerStructures = GameRoot.Instance.StructuresCollection.GetAllPlayerStructures();

                // Keeps only PSITowers and structures that have a
                // StructureDemolishionExecutorComponent somewhere below them.
                playerStructures = playerStructures.RemoveAll(x => !(x is PSITower) && x.GameObject.transform.FindComponentDown<StructureDemolishionExecutorComponent>() == null);

                if (destroysPSITower)
                {
                    if (destroysPSITowerLast)
                    {
                        // PSITowers are dropped only if that leaves something; otherwise the list
                        // of towers is kept.
                        var nonPSITowerStructures = playerStructures.RemoveAll(x => x is PSITower);
                        if (nonPSITowerStructures.Length > 0)
                        {
                            playerStructures = nonPSITowerStructures;
                        }
                    }
                }
                else
                {
                    playerStructures = playerStructures.RemoveAll(x => x is PSITower);
                }

                if (playerStructures.Length > 0)
                {
                    Vector3 dragonPos = transform.position;
                    float sqrMandatoryDestructionRadius = mandatoryDestructionRadius * mandatoryDestructionRadius;
                    // Prefers structures within the mandatory radius, measured on the x/z plane.
                    // Example: radius 50 gives 2500; a structure 30 and 40 away horizontally gives
                    // exactly 2500 and stays. If none are inside, the whole list is used.
                    var structsWithinMandatoryRadius = playerStructures.RemoveAll(x => Vector3.Scale(x.Position - dragonPos, new Vector3(1f, 0f, 1f)).sqrMagnitude > sqrMandatoryDestructionRadius);
                    if (structsWithinMandatoryRadius.Length > 0)
                    {
                        playerStructures = structsWithinMandatoryRadius;
                    }

                    TargetedStructure = playerStructures.GetRandomItem();
                    TargetPosition = TargetedStructure.Position;
                    // The dragon will face the structure from where it stands now.
                    TargetOrientation = Quaternion.LookRotation(TargetedStructure.Position - transform.position);
                    TargetIsTower = false;

                    Bounds targetedObjectBounds;
                    // When bounds can be computed, the target point is adjusted with
                    // MathUtils.MoveCoords against the bounds' maximum corner.
                    if (ObjectUtils.CalculateBounds(TargetedStructure.Transform, out targetedObjectBounds, true))
                    {
                        TargetPosition = MathUtils.MoveCoords(TargetPosition, targetedObjectBounds.max, false, true, false);
                    }

                    PlayAttackMusic();
                }
                else
                {
                    TargetedStructure = null;
                }

                // With no eligible structure, the dragon stays idle and the step does not advance.
                if (TargetedStructure == null)
                {
                    CurrentDragonState = DragonState.Idling;
                    return;
                }
            }

            if (StartingEnumerator == null)
            {
                StartingEnumerator = GetStartingEnumerable().GetEnumerator();
            }
            if (StartingEnumerator.MoveNext() == false)
            {
                StartingEnumerator = null;
                DestroyStructureStep++;
            }
        }

        if (DestroyStructureStep == 1)
        {
            if (FlyingEnumerator == null)
            {
                FlyingEnumerator = GetFlyingFromPointToPointFlyingEnumerable(updateContext, TargetPosition, TargetOrientation, FlyAnimState, false, TargetIsTower, flightSpeed, acceleration).GetEnumerator();
            }
            if (FlyingEnumerator.MoveNext() == false)
            {
                FlyingEnumerator = null;
                DestroyStructureStep++;
            }
        }

        if (DestroyStructureStep == 2)
        {
            // When the demolition animation starts, the demolition sound plays once.
            if (!DestroyStructureAnimState.enabled)
            {
                DragonAnimation.CrossFade(DestroyStructureAnimState.name, 0.5f);
                DragonAnimation.Sample();

                if (destroyStructureSound.soundName != SoundName._none)
                {
                    SoundInfo destAnimSoundInfo = new SoundInfo(destroyStructureSound, true);
                    destAnimSoundInfo.Position = SoundPosition;
                    var destAnimationSound = GameRoot.Instance.SoundManager.PlaySound(destAnimSoundInfo);
                    AddSoundToControlled(destAnimationSound);
                }
            }

            // Demolishes once at the configured animation point. The reference is then cleared so
            // later frames skip this block, and a structure already destroyed is not demolished
            // again.
            if ((TargetedStructure != null) && (DestroyStructureAnimState.normalizedTime >= destroyStructureInAnimationPosition))
            {
                if (!TargetedStructure.IsDestroyed)
                {
                    TargetedStructure.Demolish();
                }
                TargetedStructure = null;
            }

            if (DestroyStructureAnimState.normalizedTime >= 1f)
            {
                DestroyStructureStep++;
            }
        }

        if (DestroyStructureStep == 3)
        {
            if (FlyingEnumerator == null)
            {
                SetFlyingTargetToTower();
                FlyingEnumerator = GetFlyingFromPointToPointFlyingEnumerable(updateContext, TargetPosition, TargetOrientation, FlyAnimState, false, TargetIsTower, flightSpeed, acceleration).GetEnumerator();
            }
            if (FlyingEnumerator.MoveNext() == false)
            {
                FlyingEnumerator = null;
                DestroyStructureStep++;
            }
        }

        if (DestroyStructureStep == 4)
        {
            if (LandingEnumerator == null)
            {
                LandingEnumerator = GetLandingEnumerable().GetEnumerator();
            }
            if (LandingEnumerator.MoveNext() == false)
            {
                LandingEnumerator = null;
                DestroyStructureStep++;
            }
        }

        if (DestroyStructureStep == 5)
        {
            // Resets the step so the next demolition starts from target selection.
            DestroyStructureStep = 0;
            CurrentDragonState = DragonState.Idling;
        }
    }

    private bool IgnitionTowerPerformed { get; set; }

    /// <summary>
    /// Plays the ignition animation on the tower. Breath is on inside the start–stop window, fire
    /// starts creeping at every ignition position once the ignition point is passed, and the dragon
    /// returns to idling when the animation completes. With the defaults, breath runs from 0.4 to
    /// 0.6 and ignition happens at 0.5.
    /// </summary>
    private void UpdateIgniteTowerRegion(float dTime)
    {
        if (!IgniteTowerRegionAnimState.enabled)
        {
            DragonAnimation.CrossFade(IgniteTowerRegionAnimState.name, 0.5f);
            DragonAnimation.Sample();

            // Cleared each time the animation is started, so ignition happens once per play.
            IgnitionTowerPerformed = false;
        }

        float progress = IgniteTowerRegionAnimState.normalizedTime;
        if (progress >= towerFireRegionIgnitionBreathStartInAnimationPosition && progress < towerFireRegionIgnitionBreathStopInAnimationPosition && !IsBreathing.Value)
        {
            isBreathing.SetByPassReadOnly(true);
        }

        if (progress >= towerFireRegionIgnitionBreathStopInAnimationPosition && IsBreathing.Value)
        {
            isBreathing.SetByPassReadOnly(false);
        }

        if (!IgnitionTowerPerformed && progress >= towerFireRegionIgnitionInAnimationPosition)
        {
            IgnitionTowerPerformed = true;

            if (towerFireRegion != null)
            {
                foreach (var towerFireRegionIgnitionPosition in towerFireRegionIgnitionPositions)
                {
                    towerFireRegion.StartCreepingAt(towerFireRegionIgnitionPosition.position);
                }
            }
        }

        if (IgniteTowerRegionAnimState.normalizedTime >= 1f)
        {
            CurrentDragonState = DragonState.Idling;
        }
    }

    private AnimationState SecondaryIdleAnimState { get; set; }

    /// <summary>
    /// Idles on the tower or the ground, plays periodic idle sounds and random secondary tower
    /// clips, and re-ignites the tower region when it has no creeping cells. When the idle interval
    /// elapses it re-arms it and picks the next state. Attacks and watering trips alternate;
    /// watering is also chosen when no attack qualifies or its cost is not covered.
    /// </summary>
    private void UpdateIdling(float dTime)
    {
        if (IdleSoundInterval == null)
            IdleSoundInterval = new Interval(idleSoundIntervalTime);

        if (!timelineEventAdded)
        {
            timelineEventAdded = true;
            // Announces the dragon's next action on the game timeline with the time left in this
            // idle period.
            GameRoot.Instance.GameEventsManager.Add(new GameEvent(GameEventType.Dragon, IdleDurationInterval.CurrentTimeLeft));
        }

        if (IdleSoundInterval.Update(dTime) > 0)
        {
            var soundInfo = idleSounds.GetRandomSoundInfo(SoundPosition, true);
            if (soundInfo != null && soundInfo.SoundName != SoundName._none)
            {
                var soundData = GameRoot.Instance.SoundManager.PlaySound(soundInfo);
                AddSoundToControlled(soundData);
            }
        }

        if (IdleDurationInterval.Update(dTime) > 0)
        {
            // The next idle length uses the current elapsed time, the health fraction and the
            // difficulty ratio. It is re-armed before choosing the next state.
            IdleDurationInterval.IntervalValue = idleDurationTime.Evaluate(CurrentTime) 
                * idleDurationRatioByHealthRatio.Evaluate(HealthProgress.Progress) * CurrentDifficultyLevelData.idleDurationRatio;
            IdleDurationInterval.Reset();

            if (previousAfterIdleState == DragonState.Watering)
            {
                DragonAttackData dad = new DragonAttackData(this);
                // Filters candidates without the cost check, then picks one by weight. The cost is
                // checked afterwards against current stamina and deducted only when the attack
                // goes ahead.
                AttackOccurence[] occuringAttacks = attacksOccurences.RemoveAll(x => x.CanBePerformed(dad, false) == false);
                if (occuringAttacks.Length > 0)
                {
                    AttackOccurence takenOccurence = occuringAttacks.GetRandomItemByWeights(x => x.occurenceWeight);
                    if (takenOccurence.performCost <= Stamina)
                    {
                        Stamina -= takenOccurence.performCost;
                        CurrentDragonState = takenOccurence.attackToPerform;
                    }
                    else
                    {
                        CurrentDragonState = DragonState.Watering;
                    }
                }
                else
                {
                    CurrentDragonState = DragonState.Watering;
                }
            }

            // This runs after an attack was the previous choice, forcing a watering trip. Because
            // previousAfterIdleState is unchanged until the line below, only one of the two
            // branches runs.
            if(previousAfterIdleState != DragonState.Watering)
            {
                CurrentDragonState = DragonState.Watering;
            }

            // Remembering the choice is what makes the next idle end pick the other kind.
            previousAfterIdleState = CurrentDragonState;
            timelineEventAdded = false;
        }
        else
        {
            AnimationState currentIdleAnimState = IsOnTower ? IdleTowerAnimState : IdleAnimState;
            if (!currentIdleAnimState.enabled)
            {
                // The main idle is only cross-faded back in once any secondary clip has finished.
                if (SecondaryIdleAnimState == null || !SecondaryIdleAnimState.enabled)
                {
                    DragonAnimation.CrossFade(currentIdleAnimState.name, 0.5f);
                    DragonAnimation.Sample();
                }
            }

            // Ignition is started only once the idle animation is fully blended in. The condition
            // is that the tower fire region has no creeped cells left.
            if (currentIdleAnimState.enabled && currentIdleAnimState.weight >= 1f && towerFireRegion.CreepedCellsCount == 0)
            {
                CurrentDragonState = DragonState.IgniteTowerRegion;
            }
            else
            {
                // While the idle animation is still blending in, nothing else is started.
                if (currentIdleAnimState.enabled && currentIdleAnimState.weight < 1f)
                {
                    return;
                }
                if (IsOnTower && SecondaryIdleTowerInterval.Update(dTime) > 0)
                {
                    var randomSecondaryIdleAnimationClip = secondaryIdleTowerAnimClips.GetRandomItemByWeights(x => x.occurenceWeight);
                    SecondaryIdleAnimState = DragonAnimation[randomSecondaryIdleAnimationClip.animationClip.name];
                    // Secondary clips play once, then stop, which lets the main idle be
                    // cross-faded back in above.
                    SecondaryIdleAnimState.wrapMode = WrapMode.Once;
                    
                    DragonAnimation.CrossFade(SecondaryIdleAnimState.name, 1f);
                    DragonAnimation.Sample();
                }
            }
        }
    }

    private int WateringStep { get; set; }

    /// <summary>
    /// A watering trip in steps: take off, fly to the next watering place, land, drink, take off,
    /// fly to the tower, land on it, then idle. The steps chain within one update as each finishes.
    /// </summary>
    private void UpdateWatering(float dTime)
    {
        if (WateringStep == 0)
        {
            if (StartingEnumerator == null)
            {
                StartingEnumerator = GetStartingEnumerable().GetEnumerator();
            }
            if (StartingEnumerator.MoveNext() == false)
            {
                StartingEnumerator = null;
                WateringStep++;
            }
        }

        if (WateringStep == 1)
        {
            if (FlyingEnumerator == null)
            {
                SetFlyingTargetToNextWateringPlace();
                // Lowers the flight target by the landing curve's final offset, so the landing
                // ends on the place itself. Example: a curve ending at -6 gives a flight target 6
                // units below the place; landing then adds offsets from there.
                TargetPosition -= Vector3.up * landAnimAltitudeChange.Evaluate(1f);
                FlyingEnumerator = GetFlyingFromPointToPointFlyingEnumerable(updateContext, TargetPosition, TargetOrientation, FlyAnimState, false, TargetIsTower, flightSpeed, acceleration).GetEnumerator();
            }
            if (FlyingEnumerator.MoveNext() == false)
            {
                FlyingEnumerator = null;
                WateringStep++;
            }
        }

        if (WateringStep == 2)
        {
            if (LandingEnumerator == null)
            {
                LandingEnumerator = GetLandingEnumerable().GetEnumerator();
            }
            if (LandingEnumerator.MoveNext() == false)
            {
                LandingEnumerator = null;
                WateringStep++;
            }
        }

        if (WateringStep == 3)
        {
            if (DrinkingEnumerator == null)
            {
                // Drinking stops on full stamina or on accumulated damage according to the
                // serialized flags.
                DrinkingEnumerator = GetDrinkingEnumerable(stopWatteringWhenEnergyRestored, interruptDrinkingOnDamage, interruptDrinkingOnDamageAccumulation).GetEnumerator();
            }
            if (DrinkingEnumerator.MoveNext() == false)
            {
                DrinkingEnumerator = null;
                WateringStep++;
            }
        }

        if (WateringStep == 4)
        {
            if (StartingEnumerator == null)
            {
                StartingEnumerator = GetStartingEnumerable().GetEnumerator();
            }
            if (StartingEnumerator.MoveNext() == false)
            {
                StartingEnumerator = null;
                WateringStep++;
            }
        }

        if (WateringStep == 5)
        {
            if (FlyingEnumerator == null)
            {
                SetFlyingTargetToTower();
                FlyingEnumerator = GetFlyingFromPointToPointFlyingEnumerable(updateContext, TargetPosition, TargetOrientation, FlyAnimState, false, TargetIsTower, flightSpeed, acceleration).GetEnumerator();
            }
            if (FlyingEnumerator.MoveNext() == false)
            {
                FlyingEnumerator = null;
                WateringStep++;
            }
        }

        if (WateringStep == 6)
        {
            if (LandingEnumerator == null)
            {
                LandingEnumerator = GetLandingEnumerable().GetEnumerator();
            }
            if (LandingEnumerator.MoveNext() == false)
            {
                LandingEnumerator = null;
                WateringStep++;
            }
        }

        if (WateringStep == 7)
        {
            WateringStep = 0;
            CurrentDragonState = DragonState.Idling;
        }
    }

    private bool FireballStrikePerformed { get; set; }

    private int FireballingStep { get; set; }
    private Vector3 AttackCenterPoint { get; set; }
    private Vector3 AttackDirection { get; set; }

    /// <summary>
    /// A fireball attack in steps: pick an aim point, take off, fly into the launch pose above and
    /// behind it, play the strike, fly back to the tower, land, then idle. The aim point is a
    /// random target character's position or, without targets, the centre of a random unblocked
    /// cell.
    /// </summary>
    private void UpdateFireballing(float dTime)
    {
        if (FireballingStep == 0)
        {
            FireballStrikePerformed = false;

            List<ICharacter> characters = GameRoot.Instance.ObjectsManager.CharactersManager.GetCharacters(x=> x.Enabled && attackTargets.Result(DragonCharacter, x));
            bool creatureTargetFound = false;
            if (characters.Count != 0)
            {
                AttackCenterPoint = characters[UnityEngine.Random.Range(0, characters.Count)].Position;
                creatureTargetFound = true;
            }
            if (!creatureTargetFound)
            {
                Cell randomCell;
                // If no cell is found, the step stays at 0 and selection is retried on the next
                // update.
                if (!MovementUtils.GetRandomCell(CellType.NotBlocked, 100, out randomCell))
                {
                    return;
                }
                AttackCenterPoint = GameRoot.Instance.TerrainGrid.GetCellCenterPointUnsafe(randomCell);
            }

            // Finds where to hover so that a straight line from the launch point along the launch
            // direction meets the aim point. t is the distance along the unit forward needed to
            // drop fireballAltitude plus the launch height. The vertical part of the offset then
            // equals fireballAltitude. Example: forward (0,-0.6,0.8), launch point (0,2,3),
            // altitude 20 gives t ≈ 36.67 and an offset of (0,20,-32.33). This needs a forward
            // that points downward.
            Vector3 fireballForward = BaseFireballGenerationForward;
            float effectiveFireballSpeed = -fireballForward.y;
            float timeToTravelTo0 = (fireballAltitude + BaseFireballGenerationPos.y) / effectiveFireballSpeed;
            Vector3 horizDisplacement = -(fireballForward * timeToTravelTo0) - BaseFireballGenerationPos;

            // The same random yaw turns both the offset and the approach direction, so the launch
            // pose stays aligned with the aim point.
            Quaternion randomHorRotation = Quaternion.AngleAxis(UnityEngine.Random.value * 360f, Vector3.up);

            AttackCenterPoint += randomHorRotation * horizDisplacement;

            AttackDirection = randomHorRotation * Vector3.forward;

            FireballingStep++;

            PlayAttackMusic();
        }
        if (FireballingStep == 1)
        {
            if (StartingEnumerator == null)
            {
                StartingEnumerator = GetStartingEnumerable().GetEnumerator();
            }
            if (StartingEnumerator.MoveNext() == false)
            {
                StartingEnumerator = null;
                FireballingStep++;
            }
        }
        if (FireballingStep == 2)
        {
            if (FlyingEnumerator == null)
            {
                // The flight ends facing AttackDirection, the yaw used for the offset, so the
                // calibrated launch line lines up with the aim point.
                TargetPosition = AttackCenterPoint;
                TargetOrientation = Quaternion.LookRotation(AttackDirection);
                TargetIsTower = false;
                FlyingEnumerator = GetFlyingFromPointToPointFlyingEnumerable(updateContext, TargetPosition, TargetOrientation, FlyAnimState, false, TargetIsTower, flightSpeed, acceleration).GetEnumerator();
            }
            if (FlyingEnumerator.MoveNext() == false)
            {
                FlyingEnumerator = null;
                FireballingStep++;
            }
        }
        if (FireballingStep == 3)
        {
            if (!FireballStrikeAnimState.enabled)
            {
                DragonAnimation.CrossFade(FireballStrikeAnimState.name, 0.5f);
                DragonAnimation.Sample();

                if (fireballingSound.soundName != SoundName._none)
                {
                    SoundInfo fireballingSoundInfo = new SoundInfo(fireballingSound, true);
                    fireballingSoundInfo.Position = SoundPosition;
                    ISoundData fireballingSoundData = GameRoot.Instance.SoundManager.PlaySound(fireballingSoundInfo);
                    AddSoundToControlled(fireballingSoundData);
                }
            }

            // Launches once when the strike passes the launch time. The pose is first snapped back
            // to exactly that time and sampled, so the spawn point matches the calibrated one.
            if (
                !FireballStrikePerformed
                && FireballStrikeAnimState.normalizedTime >= fireballLaunchPositionInAnimation
            )
            {
                if (fireballPrefab != null)
                {
                    FireballStrikeAnimState.normalizedTime = fireballLaunchPositionInAnimation;
                    DragonAnimation.Sample();

                    // The prefab's rigidbody gets the initial speed along the launch forward as an
                    // instant velocity change.
                    var fireballInstance = Instantiate(fireballPrefab, fireballGenerationTransform.position, fireballGenerationTransform.rotation) as GameObject;
                    var fireballRigidbody = fireballInstance.transform.FindComponentDown<Rigidbody>();
                    if (fireballRigidbody != null)
                    {
                        fireballRigidbody.AddForce(fireballGenerationTransform.forward * fireballInitialSpeed, ForceMode.VelocityChange);
                    }

                    var fallingMeteorComponent = fireballInstance.transform.FindComponentDown<FallingMeteorComponent>();
                    if (fallingMeteorComponent != null)
                    {
                        // The dragon's own colliders are passed as IgnoredColliders to the meteor
                        // component.
                        fallingMeteorComponent.IgnoredColliders = transform.FindComponentsDown<Collider>().ToArray();
                    }
                }
                FireballStrikePerformed = true;
            }

            if (FireballStrikeAnimState.normalizedTime >= 1f)
            {
                FireballingStep++;
            }
        }
        if (FireballingStep == 4)
        {
            if (FlyingEnumerator == null)
            {
                SetFlyingTargetToTower();
                // The return flight cross-fades from the strike back to the fly animation instead
                // of snapping.
                FlyingEnumerator = GetFlyingFromPointToPointFlyingEnumerable(updateContext, TargetPosition, TargetOrientation, FlyAnimState, true, TargetIsTower, flightSpeed, acceleration).GetEnumerator();
            }
            if (FlyingEnumerator.MoveNext() == false)
            {
                FlyingEnumerator = null;
                FireballingStep++;
            }
        }
        if (FireballingStep == 5)
        {
            if (LandingEnumerator == null)
            {
                LandingEnumerator = GetLandingEnumerable().GetEnumerator();
            }
            if (LandingEnumerator.MoveNext() == false)
            {
                LandingEnumerator = null;
                FireballingStep++;
            }
        }
        if (FireballingStep == 6)
        {
            FireballingStep = 0;
            CurrentDragonState = DragonState.Idling;
        }
    }

    private int CirclingStep { get; set; }

    private float CirclingTime { get; set; }

    private Interval CirclingDurationInterval { get; set; }

    private float CirclingSpeed { get; set; }

    private float CirclingDeacceleration { get; set; }

    private bool CirclingAccelerating { get; set; }

    /// <summary>
    /// A circling attack in steps: take off, climb to 10 units above the take-off point on a random
    /// heading while speeding up to fastFlightSpeed, circle with the breathing animation for
    /// circlingDuration, fly back to the tower slowing to zero, then idle.
    /// </summary>
    private void UpdateCircling(float dTime)
    {
        float circlingAltitude = 10f;
        CirclingDeacceleration = acceleration * 0.01f;
        if (CirclingStep == 0)
        {
            if (CirclingDurationInterval == null)
            {
                // This is the serialized circlingDuration field; the local of the same name
                // further down is a different value.
                CirclingDurationInterval = new Interval(circlingDuration);
            }
            if (StartingEnumerator == null)
            {
                StartingEnumerator = GetStartingEnumerable().GetEnumerator();
            }
            if (StartingEnumerator.MoveNext() == false)
            {
                StartingEnumerator = null;
                CirclingStep++;
            }
        }

        if (CirclingStep == 1)
        {
            if (FlyingEnumerator == null)
            {
                TargetIsTower = false;
                TargetPosition = transform.position + Vector3.up * circlingAltitude;
                TargetOrientation = Quaternion.AngleAxis(UnityEngine.Random.value * 360f, Vector3.up);
                FlyingEnumerator = GetFlyingEnumerable(updateContext, TargetPosition, TargetOrientation, FlyAnimState, false, TargetIsTower, 0f, fastFlightSpeed, acceleration).GetEnumerator();
            }
            if (FlyingEnumerator.MoveNext() == false)
            {
                FlyingEnumerator = null;
                CirclingSpeed = fastFlightSpeed;
                CirclingStep++;
            }
        }
        if (CirclingStep == 2)
        {
            if (!FlyBreathingAnimState.enabled)
            {
                DragonAnimation.CrossFade(FlyBreathingAnimState.name, 1f);
                DragonAnimation.Sample();
            }

            CirclingTime += dTime;

            // The local is the angular speed curve's period. Example: keys from 0 to 5 s,
            // CirclingTime 12.3, gives 2.3; with Linear(0,0,5,20) that is 9.2 degrees per second.
            float circlingDuration = circlingAngularSpeed.keys.Last().time;
            float circlingTimeRatio = CirclingTime % circlingDuration;
            float circlingSpeed = circlingAngularSpeed.Evaluate(circlingTimeRatio);
            
            // Yaws by the rate times the step and then moves forward at flightSpeed, so the radius
            // follows the curve's rate.
            transform.rotation = Quaternion.AngleAxis(circlingSpeed * dTime, Vector3.up) * transform.rotation;
            transform.position += transform.forward * dTime * flightSpeed;

            if (CirclingDurationInterval.Update(dTime) > 0)
            {
                CirclingStep++;
            }
        }

        if (CirclingStep == 3)
        {
            if (FlyingEnumerator == null)
            {
                SetFlyingTargetToTower();
                FlyingEnumerator = GetFlyingEnumerable(updateContext, TargetPosition, TargetOrientation, FlyAnimState, true, TargetIsTower, flightSpeed, 0f, acceleration).GetEnumerator();
            }
            if (FlyingEnumerator.MoveNext() == false)
            {
                FlyingEnumerator = null;
                CirclingStep++;
            }
        }
        if (CirclingStep == 4)
        {
            CirclingStep = 0;
            CurrentDragonState = DragonState.Idling;
        }
    }

    private int FlamingStep { get; set; }

    /// <summary>
    /// A flame pass in steps: pick an aim point raised by breathAltitude, take off, fly to half the
    /// pass length before it while speeding up, cross it at fastFlightSpeed while breathing, fly
    /// home while slowing to zero, land, then idle.
    /// </summary>
    private void UpdateFlaming(float dTime)
    {
        if (FlamingStep == 0)
        {
            List<ICharacter> characters = GameRoot.Instance.ObjectsManager.CharactersManager.GetCharacters(x => x.Enabled && attackTargets.Result(DragonCharacter, x));
            bool creatureTargetFound = false;
            if (characters.Count != 0)
            {
                AttackCenterPoint = characters[UnityEngine.Random.Range(0, characters.Count)].Position;
                creatureTargetFound = true;
            }
            if (!creatureTargetFound)
            {
                Cell randomCell;
                if (!MovementUtils.GetRandomCell(CellType.NotBlocked, 100, out randomCell))
                {
                    return;
                }
                AttackCenterPoint = GameRoot.Instance.TerrainGrid.GetCellCenterPointUnsafe(randomCell);
            }
            AttackCenterPoint += Vector3.up * breathAltitude;

            AttackDirection = Quaternion.AngleAxis(UnityEngine.Random.value * 360f, Vector3.up) * Vector3.forward;

            FlamingStep++;

            PlayAttackMusic();
        }
        if (FlamingStep == 1)
        {
            if (StartingEnumerator == null)
            {
                StartingEnumerator = GetStartingEnumerable().GetEnumerator();
            }
            if (StartingEnumerator.MoveNext() == false)
            {
                StartingEnumerator = null;
                FlamingStep++;
            }
        }
        if (FlamingStep == 2)
        {
            if (FlyingEnumerator == null)
            {
                // Example: breathFlightDistance 100 puts the entry 50 units back along
                // AttackDirection and the exit 50 units past the aim point.
                TargetPosition = AttackCenterPoint - (AttackDirection * 0.5f * breathFlightDistance);
                TargetOrientation = Quaternion.LookRotation(AttackDirection);
                TargetIsTower = false;
                FlyingEnumerator = GetFlyingEnumerable(updateContext, TargetPosition, TargetOrientation, FlyAnimState, false, TargetIsTower, 0f, fastFlightSpeed, acceleration).GetEnumerator();
            }
            if (FlyingEnumerator.MoveNext() == false)
            {
                FlyingEnumerator = null;
                FlamingStep++;
            }
        }
        if (FlamingStep == 3)
        {
            if (FlyingEnumerator == null)
            {
                TargetPosition = AttackCenterPoint + (AttackDirection * 0.5f * breathFlightDistance);
                TargetOrientation = Quaternion.LookRotation(AttackDirection);
                TargetIsTower = false;
                // This leg keeps fastFlightSpeed throughout and cross-fades to the breathing
                // flight animation.
                FlyingEnumerator = GetFlyingEnumerable(updateContext, TargetPosition, TargetOrientation, FlyBreathingAnimState, true, TargetIsTower, fastFlightSpeed, fastFlightSpeed, acceleration).GetEnumerator();
            }

            if (FlyingEnumerator.MoveNext() == false)
            {
                FlyingEnumerator = null;
                // Breath is forced off when the leg ends, even if the window was never closed.
                isBreathing.SetByPassReadOnly(false);
                FlamingStep++;
            }
            else
            {
                // Current is the fraction of this leg's path flown. With ratio 0.5, fire runs from
                // 0.25 to 0.75, that is 25 units either side of the aim point for a 100-unit pass.
                float progress = (float)FlyingEnumerator.Current;
                float breathingFireBegin = (1f - breathingFireLengthRatio) * 0.5f;
                float breathingFireEnd = breathingFireBegin + breathingFireLengthRatio;

                if (progress >= breathingFireBegin && progress < breathingFireEnd && !IsBreathing.Value)
                {
                    isBreathing.SetByPassReadOnly(true);
                }

                if (progress >= breathingFireEnd && IsBreathing.Value)
                {
                    isBreathing.SetByPassReadOnly(false);
                }
            }
        }
        if (FlamingStep == 4)
        {
            if (FlyingEnumerator == null)
            {
                SetFlyingTargetToTower();
                // The way home starts at fast speed, slows to zero at the tower and cross-fades
                // back to the fly animation.
                FlyingEnumerator = GetFlyingEnumerable(updateContext, TargetPosition, TargetOrientation, FlyAnimState, true, TargetIsTower, fastFlightSpeed, 0f, acceleration).GetEnumerator();
            }
            if (FlyingEnumerator.MoveNext() == false)
            {
                FlyingEnumerator = null;
                FlamingStep++;
            }
        }
        if (FlamingStep == 5)
        {
            if (LandingEnumerator == null)
            {
                LandingEnumerator = GetLandingEnumerable().GetEnumerator();
            }
            if (LandingEnumerator.MoveNext() == false)
            {
                LandingEnumerator = null;
                FlamingStep++;
            }
        }
        if (FlamingStep == 6)
        {
            FlamingStep = 0;
            CurrentDragonState = DragonState.Idling;
        }
    }

    /// <summary>
    /// Runs on every update while health is zero. It switches off breath and tornado, stops the
    /// roar, disables the segments and fires the on-death activation once. It plays the death
    /// animation to the end, then spawns the death prefab and calls Destroy.
    /// </summary>
    private void UpdateDeath(float dTime)
    {
        isTornading.SetByPassReadOnly(false);
        isBreathing.SetByPassReadOnly(false);

        if (RoarSoundData != null)
        {
            RoarSoundData.Destroy();
            RoarSoundData = null;
        }

        SetSegmentsEnabled(false);

        if (!activateOnDeathPerformed)
        {
            activateOnDeathPerformed = true;
            activateOnDeath.Activate();
        }

        if ((DeathAnimState != null) && !deathAnimationCompleted)
        {
            if (!DeathAnimState.enabled)
            {
                DragonAnimation.CrossFade(DeathAnimState.name, 0.5f);
                DragonAnimation.Sample();
            }

            if (DeathAnimState.normalizedTime < 1f)
            {
                // Waits here each update until the death animation completes; the flag keeps it
                // from replaying afterwards.
                return;
            }

            deathAnimationCompleted = true;
        }

        if (deathPrefab != null)
        {
            Instantiate(deathPrefab, transform.position, transform.rotation);
        }

        Destroy();
    }

    private bool RoaringPerformed { get; set; }
    private bool deathAnimationCompleted;
    private bool activateOnDeathPerformed;

    private ISoundData RoarSoundData { get; set; }

    /// <summary>
    /// Cross-fades the tower roar. It starts the roar sound once after its start point and spreads
    /// fear once after the fear point. On completion it clears both flags, so the next roar repeats
    /// both, and returns to idling.
    /// </summary>
    private void UpdateRoaring(float dTime)
    {
        if (!RoarTowerAnimState.enabled)
        {
            DragonAnimation.CrossFade(RoarTowerAnimState.name, 0.5f);
        }

        if (roarSound.soundName != SoundName._none && RoarSoundData == null && RoarTowerAnimState.normalizedTime >= roarSoundStartPositionInAnimation)
        {
            SoundInfo roarSoundInfo = new SoundInfo(roarSound, true);
            roarSoundInfo.Position = SoundPosition;
            RoarSoundData = GameRoot.Instance.SoundManager.PlaySound(roarSoundInfo);
            AddSoundToControlled(RoarSoundData);
        }
        
        if (!RoaringPerformed && RoarTowerAnimState.normalizedTime >= roarFearSpawnAnimationPosition)
        {
            RoaringPerformed = true;

            SpawnFearIntoCreatures(roarFearDuration, roarFearDurationDeviation);
        }

        if (RoarTowerAnimState.normalizedTime >= 1f)
        {
            RoaringPerformed = false;
            RoarSoundData = null;
            CurrentDragonState = DragonState.Idling;
        }
    }

    /// <summary>
    /// Flies a point-to-point trip in two halves. It first computes the whole path only to find its
    /// midpoint and the tangent there. It then flies to that midpoint speeding up from zero, and
    /// from there flies to the target slowing back to zero. Progress of the two halves is reported
    /// as 0–0.5 and 0.5–1.
    /// </summary>
    private IEnumerable GetFlyingFromPointToPointFlyingEnumerable(EnumeratorMoveNextContext moveNextContext, Vector3 targetPosition, Quaternion targetOrientation, AnimationState animState, bool crossfadeAnimation, bool targetIsTower, float flightMaxSpeed, float acceleration)
    {
        ComplexInterpolatedVector3 flightPathArcs = CalculatePath(transform.position, transform.rotation * Vector3.forward, startRadius, targetPosition, targetOrientation * Vector3.forward, destinationRadius);
        Vector3[] pathPoints = RepairPath(flightPathArcs, pathCheckSegmentLength, pathCheckRaycastHeight, pathCheckRaySphereRadius, obstacles);
        PolylineInterpolatedVector3 flightPathPoly = new PolylineInterpolatedVector3(pathPoints);
        Vector3 tempTargetPos = flightPathPoly.GetVector3(0.5f);
        Quaternion tempTargetRot = Quaternion.LookRotation(flightPathPoly.GetTangent(0.5f));
        
        IEnumerator flyingEnumerable = GetFlyingEnumerable(moveNextContext, tempTargetPos,  tempTargetRot, animState, crossfadeAnimation, false, 0f, flightMaxSpeed, acceleration).GetEnumerator();
        while (flyingEnumerable.MoveNext())
        {
            yield return 0f + (float)flyingEnumerable.Current * 0.5f;
        }

        flyingEnumerable = GetFlyingEnumerable(moveNextContext, targetPosition, targetOrientation, animState, crossfadeAnimation, targetIsTower, flightMaxSpeed, 0f, acceleration).GetEnumerator();
        while (flyingEnumerable.MoveNext())
        {
            yield return 0.5f + (float)flyingEnumerable.Current * 0.5f;
        }
    }

    /// <summary>
    /// Moves the dragon along a freshly computed, obstacle-lifted path from its current pose to the
    /// target pose. Each MoveNext advances by the shared frame delta times CurrentSpeedRatio and
    /// yields the fraction of path length covered. On arrival it sets IsOnTower to targetIsTower
    /// and ends.
    /// </summary>
    private IEnumerable GetFlyingEnumerable(EnumeratorMoveNextContext moveNextContext, Vector3 targetPosition, Quaternion targetOrientation, AnimationState animState, bool crossfadeAnimation, bool targetIsTower, float flightStartSpeed, float flightEndSpeed, float acceleration)
    {
        float flightTime = 0f;

        if (!animState.enabled)
        {
            if (crossfadeAnimation)
            {
                DragonAnimation.CrossFade(animState.name, 1f);
                DragonAnimation.Sample();
            }
            else
            {
                // Without a cross-fade, the flight animation picks up the take-off animation's
                // time for continuity. The take-off state is chosen with IsOnTower before the flag
                // is cleared below.
                DragonAnimation.Play(animState.name);
                AnimationState currentStartingAnimation = IsOnTower ? StartTowerAnimState : StartAnimState;
                animState.time = currentStartingAnimation.time;
            }
        }

        IsOnTower = false;

        ComplexInterpolatedVector3 flightPathArcs = CalculatePath(transform.position, transform.rotation * Vector3.forward, startRadius, targetPosition, targetOrientation * Vector3.forward, destinationRadius);
        Vector3[] pathPoints = RepairPath(flightPathArcs, pathCheckSegmentLength, pathCheckRaycastHeight, pathCheckRaySphereRadius, obstacles);
        PolylineInterpolatedVector3 flightPathPoly = new PolylineInterpolatedVector3(pathPoints);

        // The sign selects speeding up, slowing down or constant speed. aT is the time needed to
        // cover the speed difference at the given acceleration.
        int speedChangeSign = Math.Sign(flightEndSpeed - flightStartSpeed);
        float smallerSpeed = Mathf.Min(flightStartSpeed, flightEndSpeed);
        float biggerSpeed = Mathf.Max(flightStartSpeed, flightEndSpeed);

        for (;;)
        {
            flightTime += (moveNextContext.DTime) * CurrentSpeedRatio;

            float t = flightTime;

            float dv = biggerSpeed - smallerSpeed;
            float aT = dv / acceleration;

            float distance1 = 0f;
            float distance2 = 0f;

            float estimatedFlightTime = 0f;

            if (speedChangeSign == 0)
            {
                distance1 = t * smallerSpeed;
            }
            if (speedChangeSign > 0)
            {
                float t1 = Mathf.Clamp(t, 0f, aT);

                // Acceleration phase. With a zero start speed, the velocity is dv·(3s²−2s³) for s
                // = t/aT, rising smoothly to dv. The distance at aT is dv·aT/2, after which the
                // dragon cruises at the bigger speed. Example: dv 20, acceleration 3 gives aT ≈
                // 6.67 s and 66.7 units of speed-up.
                distance1 =
                    - (dv * t1 * t1 * t1 * t1) / (2f * aT * aT * aT)
                    + (dv * t1 * t1 * t1) / (aT * aT)
                    + smallerSpeed * t1 * t1 / 2f;

                distance2 = (t <= t1) ? 0f : (t - t1) * biggerSpeed;
            }
            if (speedChangeSign < 0)
            {
                // Slowing down: the braking distance is reserved at the path end, and the dragon
                // cruises at the bigger speed until it is reached. Example: length 200, dv 20,
                // acceleration 3 gives 66.7 braking units, so 133.3 units of cruising, 6.67 s,
                // then 6.67 s of braking.
                float changeSpeedDistance = 0.5f * acceleration * (aT * aT) + aT * smallerSpeed;
                float biggerSpeedDistance = flightPathPoly.Length - changeSpeedDistance;
                float biggerSpeedTime = biggerSpeedDistance / biggerSpeed;
                
                float t1 = Mathf.Clamp(t, 0f, biggerSpeedTime);

                distance1 = t1 * biggerSpeed;

                if (t - t1 > 0f)
                {
                    float t2 = t - t1;

                    // Mirror of the speed-up: with a zero end speed, the velocity is
                    // dv·(1−3s²+2s³), adding dv·aT/2, so the total reaches the path length.
                    distance2 = 
                        (dv * t2 * t2 * t2 * t2) / (2f * aT * aT * aT)
                        - (dv * t2 * t2 * t2) / (aT * aT)
                        + dv * t2 + smallerSpeed * t2 * t2 / 2f;
                }
            }
            
            float distance = distance1 + distance2;

            float progress = distance / flightPathPoly.Length;
            progress = Mathf.Clamp01(progress);

            Vector3 newPos = flightPathPoly.GetVector3(progress);
            // The heading comes from the unrepaired arc path's tangent, flattened so the dragon
            // never pitches.
            Vector3 newDirection = flightPathArcs.GetTangent(progress);
            newDirection.y = 0f;

            transform.position = newPos;
            transform.rotation = Quaternion.LookRotation(newDirection, Vector3.up);

            if (progress >= 1f)
            {
                flightPathArcs = null;
                flightTime = 0f;
                IsOnTower = targetIsTower;
                yield break;
            }

            yield return progress;
        }
    }

    /// <summary>
    /// Plays drink cycles at the watering place. Each time the drink animation completes, it
    /// requests stamina and health, capped at what is missing and at the per-sip amounts, and then
    /// restarts the animation until the sips run out. Example: Stamina 59.6 of 100 truncates to a
    /// request of 40, capped at 25.
    /// </summary>
    private IEnumerable GetDrinkingEnumerable(bool stopWatteringWhenEnergyRestored, bool interruptOnDamage, int damageToInterrupt)
    {
        int sipsLeft = sipCountPerWatering;
        if (!DrinkAnimState.enabled)
        {
            DragonAnimation.Play(DrinkAnimState.name);

            if (drinkingSound.soundName != SoundName._none)
            {
                SoundInfo drinkingSoundInfo = new SoundInfo(drinkingSound, true);
                drinkingSoundInfo.Position = SoundPosition;
                ISoundData watteringSoundData = GameRoot.Instance.SoundManager.PlaySound(drinkingSoundInfo);
                AddSoundToControlled(watteringSoundData);
            }
        }

        float previousHealth = Health;

        for (;;)
        {
            // previousHealth is captured once before drinking, so this compares the total damage
            // since drinking began against the threshold.
            if (interruptOnDamage && previousHealth - Health >= damageToInterrupt)
            {
                yield break;
            }

            if (stopWatteringWhenEnergyRestored)
            {
                var statusAI = DragonCharacter.AgentAI as IStatusAI;
                if (statusAI.StaminaStatus.IsRested)
                {
                    yield break;
                }
            }

            // DrinkAnimState uses ClampForever, so normalizedTime reaching 1 marks the end of one
            // sip cycle.
            if (DrinkAnimState.normalizedTime >= 1f)
            {
                sipsLeft--;

                var statusAI = DragonCharacter.AgentAI as IStatusAI;

                if (statusAI != null)
                {
                    int toReplenishStamina = (int)(MaxStamina - Stamina);
                    toReplenishStamina = Mathf.Min(toReplenishStamina, energyPerSip);
                    statusAI.ReplenishStamina(toReplenishStamina);

                    int toReplenishHealth = (int)(MaxHealth - Health);
                    toReplenishHealth = Mathf.Min(toReplenishHealth, healthPerSip);
                    statusAI.ReplenishHealth(toReplenishHealth);
                }

                if (sipsLeft > 0)
                {
                    // Stopping before playing restarts the clip from its beginning for the next
                    // sip.
                    DragonAnimation.Stop();
                    DragonAnimation.Play(DrinkAnimState.name);

                    if (drinkingSound.soundName != SoundName._none)
                    {
                        SoundInfo drinkingSoundInfo = new SoundInfo(drinkingSound, true);
                        drinkingSoundInfo.Position = SoundPosition;
                        ISoundData watteringSoundData = GameRoot.Instance.SoundManager.PlaySound(drinkingSoundInfo);
                        AddSoundToControlled(watteringSoundData);
                    }

                    yield return sipsLeft;
                }
                else
                {
                    sipsLeft = sipCountPerWatering;
                    yield break;
                }
            }

            yield return sipsLeft;
        }
    }

    /// <summary>
    /// Plays the tower or ground take-off animation, chosen by IsOnTower. Off the tower it raises
    /// the dragon by the start altitude curve from its starting point. It yields normalized time
    /// and ends at 1.
    /// </summary>
    private IEnumerable GetStartingEnumerable()
    {
        Vector3 initialStartingPosition = transform.position;

        AnimationState currentStartAnimState = IsOnTower ? StartTowerAnimState : StartAnimState;
        if (!currentStartAnimState.enabled)
        {
            DragonAnimation.CrossFade(currentStartAnimState.name, 0.5f);
            DragonAnimation.Sample();

        }

        for (;;)
        {
            float progress = currentStartAnimState.normalizedTime;

            if (!IsOnTower)
            {
                float height = startAnimAltitudeChange.Evaluate(progress);
                transform.position = initialStartingPosition + Vector3.up * height;
            }

            if (progress >= 1f)
            {
                yield break;
            }
            yield return progress;
        }
    }

    /// <summary>
    /// Waits until the looping fly animation is in the first tenth of a second of its cycle, then
    /// switches to the land animation. The land animation takes over at that same time, so the wing
    /// pose carries over. The matching landing sound plays. Off the tower the dragon is moved along
    /// the land altitude curve until the animation completes.
    /// </summary>
    private IEnumerable GetLandingEnumerable()
    {
        if (FlyAnimState.enabled)
        {
            float animationSwitchTimeMin = 0f;
            float animationSwitchTimeMax = 0.1f;

            for (;;)
            {
                float flyAnimTime = FlyAnimState.time % FlyAnimState.length;
                if (flyAnimTime < animationSwitchTimeMin || flyAnimTime > animationSwitchTimeMax)
                {
                    yield return 0;
                }
                else
                {
                    break;
                }
            }
        }

        AnimationState currentLandAnimationState = IsOnTower ? LandTowerAnimState : LandAnimState;
        if (!currentLandAnimationState.enabled)
        {
            float timeToSet = FlyAnimState.time % FlyAnimState.length;
            DragonAnimation.Play(currentLandAnimationState.name);
            DragonAnimation.Sample();
            currentLandAnimationState.time = timeToSet;

            SoundInfoData currentLandingSound = IsOnTower ? landingOnTowerSound : landingSound;

            if (currentLandingSound.soundName != SoundName._none)
            {
                SoundInfo leaningSoundInfo = new SoundInfo(currentLandingSound, true);
                leaningSoundInfo.Position = SoundPosition;
                ISoundData watteringSoundData = GameRoot.Instance.SoundManager.PlaySound(leaningSoundInfo);
                AddSoundToControlled(watteringSoundData);
            }
        }

        Vector3 initialLandingPosition = transform.position;

        for (;;)
        {
            float progress = currentLandAnimationState.normalizedTime;

            if (!IsOnTower)
            {
                float height = landAnimAltitudeChange.Evaluate(progress);
                transform.position = initialLandingPosition + Vector3.up * height;
            }

            if (currentLandAnimationState.normalizedTime >= 1f)
            {
                yield break;
            }

            yield return progress;
        }
    }

    /// <summary>
    /// Returns the centre of a turning circle that touches the position along the direction. The
    /// direction is turned to (y,-x) and normalized, and the flag picks which side. Example:
    /// position (0,0), direction (0,1), radius 8 with cwSide gives (8,0).
    /// </summary>
    private Vector2 CalculateCircleCenter(Vector2 tangentPos, Vector2 tangentDirection, float radius, bool cwSide)
    {
        Vector2 tangentDir = new Vector2(tangentDirection.y, -tangentDirection.x);
        return tangentPos + (cwSide ? tangentDir : -tangentDir).normalized * radius;
    }

    protected override void OnDestroyInDestroyable()
    {
        base.OnDestroyInDestroyable();

        Messenger.RemoveListener<ValueChangedMessage<GameObject>>(MessangerMessage.SelectedObjectChanged, SelectedObject_Changed);

        // The whole game object is destroyed together with this destroyable.
        Destroy(gameObject);
    }

    /// <summary>
    /// Samples the path at roughly segmentLength steps into a polyline. Each point's height is a
    /// straight blend from the start height to the end height, raised where a downward sphere cast
    /// hits an obstacle layer. Example: length 57.4 and step 1 give 57 segments and 58 points; a
    /// path shorter than one step still gets 2 points.
    /// </summary>
    private Vector3[] RepairPath(ComplexInterpolatedVector3 path, float segmentLength, float raycastHeight, float raySphereRadius, LayerMask obstaclesLayers)
    {
        int segments = (int)(path.Length / segmentLength);
        if (segments <= 0)
        {
            segments = 1;
        }

        float startY = path.GetVector3(0f).y;
        float endY = path.GetVector3(1f).y;

        Vector3[] pathPoints = new Vector3[segments + 1];

        for (int i = 0; i <= segments; i++)
        {
            float progress = (float)i / (float)segments;
            Vector3 pos = path.GetVector3(progress);

            pos.y = startY * (1f - progress) + endY * progress;

            RaycastHit hit;
            // The cast starts raycastHeight plus the radius above the point and travels
            // raycastHeight down. A hit at distance d lifts the point by raycastHeight minus d.
            // Example: 100 and 70 lift it by 30, level with the bottom of the sphere at contact.
            if (Physics.SphereCast(pos + Vector3.up * (raycastHeight + raySphereRadius), raySphereRadius, Vector3.down, out hit, raycastHeight, (int)obstaclesLayers))
            {
                pos.y += raycastHeight - hit.distance;
            }
            pathPoints[i] = pos;
        }

        MathUtils.PolyLineRemoveYHoles(pathPoints);

        return pathPoints;
    }

    /// <summary>
    /// Builds an x/z turning path of start arc, straight tangent segment and end arc. It tries the
    /// four combinations of turn side at the start and at the destination and keeps the shortest.
    /// Arcs sit at the start and destination heights. It returns null when no combination has a
    /// usable tangent.
    /// </summary>
    private ComplexInterpolatedVector3 CalculatePath(Vector3 startPosition, Vector3 startDirection, float startRadius, Vector3 destinationPosition, Vector3 destinationDirection, float destinationRadius)
    {
        Vector2 positionStart2D = new Vector2(startPosition.x, startPosition.z);
        Vector2 directionStart2D = new Vector2(startDirection.x, startDirection.z);
        Vector2 positionDestination2D = new Vector2(destinationPosition.x, destinationPosition.z);
        Vector2 directionDestination2D = new Vector2(destinationDirection.x, destinationDirection.z);

        float shortestLength = float.MaxValue;
        ArcInterpolatedVector3 startArc = null;
        ArcInterpolatedVector3 endArc = null;
        SegmentInterpolatedVector3 middlePart = null;
        Tuple<Vector2, Vector2> tangentPoints;

        for (uint i = 0; i <= 3; ++i)
        {
            tangentPoints = null;
            // Bit 0 picks the start circle side and bit 1 the destination side.
            bool startCWSide = ((i & 1) != 0);
            bool destinationCWSide = ((i & 2) != 0);
            Vector2 startCircleCenter = CalculateCircleCenter(positionStart2D, directionStart2D, startRadius, startCWSide);
            Vector2 destinationCircleCenter = CalculateCircleCenter(positionDestination2D, directionDestination2D, destinationRadius, destinationCWSide);

            Vector3 startCircleCenter3D = new Vector3(startCircleCenter.x, startPosition.y, startCircleCenter.y);
            Vector3 destinationCircleCenter3D = new Vector3(destinationCircleCenter.x, destinationPosition.y, destinationCircleCenter.y);

            MathUtils.CircleCircleTangentsResult tangents = MathUtils.CircleCircleTangent2(startCircleCenter, startRadius, destinationCircleCenter, destinationRadius);
            int tangentsCount = (int)tangents.tangentsCount;

            Vector2 exteriorTangentLeftP1 = tangents.exteriorTangentLeftP1;
            Vector2 exteriorTangentLeftP2 = tangents.exteriorTangentLeftP2;
            Vector2 exteriorTangentRightP1 = tangents.exteriorTangentRightP1;
            Vector2 exteriorTangentRightP2 = tangents.exteriorTangentRightP2;
            Vector2 interiorTangentLeftToRightP1 = tangents.interiorTangentLeftToRightP1;
            Vector2 interiorTangentLeftToRightP2 = tangents.interiorTangentLeftToRightP2;
            Vector2 interiorTangentRightToLeftP1 = tangents.interiorTangentRightToLeftP1;
            Vector2 interiorTangentRightToLeftP2 = tangents.interiorTangentRightToLeftP2;

            // Same-side pairs use an exterior tangent, which needs more than one tangent.
            // Opposite-side pairs use an interior tangent, which needs more than two, that is
            // separated circles.
            if (tangentsCount > 1)
            {
                if (startCWSide && destinationCWSide)
                {
                    tangentPoints = new Tuple<Vector2, Vector2>(exteriorTangentLeftP1, exteriorTangentLeftP2);
                }
                if (!startCWSide && !destinationCWSide)
                {
                    tangentPoints = new Tuple<Vector2, Vector2>(exteriorTangentRightP1, exteriorTangentRightP2);
                }
            }
            if (tangentsCount > 2)
            {
                if (startCWSide && !destinationCWSide)
                {
                    tangentPoints = new Tuple<Vector2, Vector2>(interiorTangentLeftToRightP1, interiorTangentLeftToRightP2);
                }
                if (!startCWSide && destinationCWSide)
                {
                    tangentPoints = new Tuple<Vector2, Vector2>(interiorTangentRightToLeftP1, interiorTangentRightToLeftP2);
                }
            }

            if (tangentPoints != null)
            {
                float startArcStartAngle = MathUtils.AngleSigned(Vector3.forward, startPosition - startCircleCenter3D, Vector3.up);
                float startArcArcAngle = MathUtils.AngleSigned(startPosition - startCircleCenter3D, new Vector3(tangentPoints.Item1.x, startCircleCenter3D.y, tangentPoints.Item1.y) - startCircleCenter3D, Vector3.up);
                // Wraps the sweep to follow the circle's turn side: positive for the cwSide
                // circle, negative otherwise. Example: -90 on the cwSide circle becomes 270.
                if (startCWSide && startArcArcAngle < 0f)
                {
                    startArcArcAngle = 360f + startArcArcAngle;
                }
                if (!startCWSide && startArcArcAngle > 0f)
                {
                    startArcArcAngle = -360f + startArcArcAngle;
                }
                ArcInterpolatedVector3 newStartArc = new ArcInterpolatedVector3(new Vector3(startCircleCenter.x, startCircleCenter3D.y, startCircleCenter.y), Vector3.up, startRadius, startArcStartAngle, startArcArcAngle);

                float endArcStartAngle = MathUtils.AngleSigned(Vector3.forward, new Vector3(tangentPoints.Item2.x, destinationPosition.y, tangentPoints.Item2.y) - destinationCircleCenter3D, Vector3.up);
                float endArcArcAngle = MathUtils.AngleSigned(new Vector3(tangentPoints.Item2.x, destinationPosition.y, tangentPoints.Item2.y) - destinationCircleCenter3D, destinationPosition - destinationCircleCenter3D, Vector3.up);
                if (destinationCWSide && endArcArcAngle < 0f)
                {
                    endArcArcAngle = 360f + endArcArcAngle;
                }
                if (!destinationCWSide && endArcArcAngle > 0f)
                {
                    endArcArcAngle = -360f + endArcArcAngle;
                }
                ArcInterpolatedVector3 newEndArc = new ArcInterpolatedVector3(new Vector3(destinationCircleCenter.x, destinationPosition.y, destinationCircleCenter.y), Vector3.up, destinationRadius, endArcStartAngle, endArcArcAngle);

                Vector3 newMiddlePart1 = new Vector3(tangentPoints.Item1.x, newStartArc.Origin.y, tangentPoints.Item1.y);
                Vector3 newMiddlePart2 = new Vector3(tangentPoints.Item2.x, newEndArc.Origin.y, tangentPoints.Item2.y);
                SegmentInterpolatedVector3 newMiddlePart = new SegmentInterpolatedVector3(newMiddlePart1, newMiddlePart2);
                // Candidates are compared by total length, arc lengths plus the straight part.
                float newLength = newStartArc.GetArcLength() + newEndArc.GetArcLength() + newMiddlePart.GetLength();
                
                if (newLength < shortestLength)
                {
                    startArc = newStartArc;
                    endArc = newEndArc;
                    middlePart = newMiddlePart;
                    shortestLength = newLength;
                }
            }
        }

        if (middlePart != null)
        {
            ComplexInterpolatedVector3.InterpolatedVector3Data[] data = new ComplexInterpolatedVector3.InterpolatedVector3Data[3];
            data[0] = new ComplexInterpolatedVector3.InterpolatedVector3Data(startArc, startArc.GetArcLength());
            data[1] = new ComplexInterpolatedVector3.InterpolatedVector3Data(middlePart, middlePart.GetLength());
            data[2] = new ComplexInterpolatedVector3.InterpolatedVector3Data(endArc, endArc.GetArcLength());
            ComplexInterpolatedVector3 path = new ComplexInterpolatedVector3(data);
            return path;
        }
        return null;
    }

    /// <summary>
    /// Each enabled, non-fearless target gets a remembered threat at its own position shifted by a
    /// random unit vector. The threat's lifetime is the fear duration randomized with the
    /// deviation, then reset so it counts from now.
    /// </summary>
    private void SpawnFearIntoCreatures(float fearDuration, float fearDurationDeviation)
    {
        var charactersForPanic = GameRoot.Instance.ObjectsManager.CharactersManager.GetCharacters(x => x.Enabled && !x.CharacterModel.Fearless && attackTargets.Result(DragonCharacter, x));

        foreach (var charForPanic in charactersForPanic)
        {
            var sensesAI = charForPanic.AgentAI as ISensesAI;
            IVector3 charPos = new Vector3Character(charForPanic);
            var randDir = UnityEngine.Random.onUnitSphere;
            IVector3 threatPostion = new Vector3Shift(charPos, randDir);
            var threatMemoryAboutPosition = sensesAI.ThreatsMemory.AddPosition(threatPostion);
            threatMemoryAboutPosition.BaseLifetime = MathUtils.RandomDeviation(fearDuration, fearDurationDeviation);
            threatMemoryAboutPosition.ResetLiftime();
        }
    }

    /// <summary>
    /// Ties the sound's lifetime to this component as owner.
    /// </summary>
    private void AddSoundToControlled(ISoundData soundData)
    {
        new SoundLifeControlledByOwner(soundData, this, 0f);
    }

    /// <summary>
    /// Mutable holder so running iterators can read the latest frame delta.
    /// </summary>
    public class EnumeratorMoveNextContext
    {
        public float DTime { get; set; }
    }

    /// <summary>
    /// Each value maps to one handler in FixedUpdate. Attack values are chosen through
    /// AttackOccurence.attackToPerform.
    /// </summary>
    public enum DragonState
    {
        IgniteTowerRegion,
        Tornading,
        Idling,
        Watering,
        Flaming,
        Death,
        DestroyStructure,
        Circling,
        Fireballing,
        Roaring
    }

    /// <summary>
    /// A secondary tower idle clip with its weight for random weighted choice.
    /// </summary>
    [Serializable]
    public class AnimationWithOccurence
    {
        public AnimationClip animationClip;
        public float occurenceWeight;

    }

    /// <summary>
    /// Snapshot of the facts that AttackOccurence conditions test, taken when an idle period ends.
    /// </summary>
    public class DragonAttackData
    {
        public DragonComponent dragon;
        public float healthRatio;
        public float energyRatio;

        public int targetCharactersCount;
        public int playerStructuresCount;
        public int structuresInMandatoryDestructionRadiusCount;

        public int targetCharactersInRegionCount;
        public int allCharactersInRegionCount;

        public DragonAttackData(DragonComponent dragon)
        {
            this.dragon = dragon;

            healthRatio = dragon.Health / dragon.MaxHealth;
            energyRatio = dragon.Stamina / dragon.MaxStamina;

            // Counts all characters matching attackTargets, enabled or not.
            List<ICharacter> characters = GameRoot.Instance.ObjectsManager.CharactersManager.GetCharacters(x => dragon.attackTargets.Result(dragon.DragonCharacter, x));
            targetCharactersCount = characters.Count;

            IStructure[] playerStructures = GameRoot.Instance.StructuresCollection.GetAllPlayerStructures();
            // GemToMine structures are left out of both structure counts.
            playerStructures = playerStructures.RemoveAll(x => x is GemToMine);
            playerStructuresCount = playerStructures.Length;
            float sqrMandatoryDestructionRadius = dragon.mandatoryDestructionRadius * dragon.mandatoryDestructionRadius;
            Vector3 dragonPos = dragon.transform.position;
            // Horizontal distance only, with the radius inclusive here. Example: radius 50 and
            // offsets 30 and 40 count.
            structuresInMandatoryDestructionRadiusCount = playerStructures.CountOf(x => Vector3.Scale(x.Position - dragonPos, new Vector3(1f, 0f, 1f)).sqrMagnitude <= sqrMandatoryDestructionRadius);

            Collider[] allCollidersInside = dragon.closeCharactersRegion.GetCollidersInside();
            List<ICharacter> creatuersInTrigger = null;
            foreach (Collider col in allCollidersInside)
            {
                ICharacterComponent characterComponent = col.transform.FindComponentUp<ICharacterComponent>();
                if (characterComponent != null && characterComponent.Character != null)
                {
                    // Counts every collider that belongs to a character, so one character with
                    // several colliders adds more than once. Target characters are counted once
                    // each through the list below.
                    allCharactersInRegionCount++;
                    if (dragon.attackTargets.Result(characterComponent.Character))
                    {
                        if (creatuersInTrigger == null)
                        {
                            creatuersInTrigger = new List<ICharacter>();
                        }
                        if (!creatuersInTrigger.Contains(characterComponent.Character))
                        {
                            creatuersInTrigger.Add(characterComponent.Character);
                        }
                    }
                }
            }

            targetCharactersInRegionCount = creatuersInTrigger != null ? creatuersInTrigger.Count : 0;
        }

    }

    /// <summary>
    /// One candidate attack: the state to enter, its weight for weighted choice, the stamina cost,
    /// and a set of thresholds each paired with a comparison kind.
    /// </summary>
    [Serializable]
    public class AttackOccurence
    {
        public DragonState attackToPerform;
        public float occurenceWeight;

        public int performCost = 10;

        public float healthRatioCondition;
        public float energyRatioCondition;
        public float timeCondition;
        public int targetCharactersCountCondition;
        public int playerStructuresCountCondition;
        public int playerStructuresInMandatoryDestructionRadiusCountCondition;
        public int targetCharactersInRegionCountCondition;
        public int allCharactersInRegionCountCondition;

        public EqualityType healthEqualityCondition = EqualityType.GreaterOrEqual;
        public EqualityType energyEqualityCondition = EqualityType.GreaterOrEqual;
        public EqualityType timeEqualityCondition = EqualityType.GreaterOrEqual;
        public EqualityType targetCharactersCountEqualityCondition = EqualityType.GreaterOrEqual;
        public EqualityType playerStructuresCountEqualityCondition = EqualityType.GreaterOrEqual;
        public EqualityType playerStructuresInMandatoryDestructionRadiusCountEqualityCondition = EqualityType.GreaterOrEqual;
        public EqualityType targetCharactersInRegionCountEqualityCondition = EqualityType.GreaterOrEqual;
        public EqualityType allCharactersInRegionCountEqualityCondition = EqualityType.GreaterOrEqual;

        /// <summary>
        /// Every condition must pass. Each one compares the snapshot value, first, against the
        /// configured threshold, second, by its comparison kind, and integer counts are compared as
        /// floats. The cost is only checked here when checkEnergyCost is true; UpdateIdling passes
        /// false and checks the cost itself.
        /// </summary>
        public bool CanBePerformed(DragonAttackData dragonAttackData, bool checkEnergyCost)
        {
            if (checkEnergyCost && dragonAttackData.dragon.Stamina < performCost)
            {
                return false;
            }
            if (EqualityTypeUtils.Compare<float>(dragonAttackData.healthRatio, healthRatioCondition, healthEqualityCondition) == false)
            {
                return false;
            }
            if ((EqualityTypeUtils.Compare<float>(dragonAttackData.energyRatio, energyRatioCondition, energyEqualityCondition)) == false)
            {
                return false;
            }
            // Compares the dragon's accumulated fixed-step time, not the game clock.
            if ((EqualityTypeUtils.Compare<float>(dragonAttackData.dragon.CurrentTime, timeCondition, timeEqualityCondition)) == false)
            {
                return false;
            }
            if ((EqualityTypeUtils.Compare<float>(dragonAttackData.targetCharactersCount, targetCharactersCountCondition, targetCharactersCountEqualityCondition)) == false)
            {
                return false;
            }
            if ((EqualityTypeUtils.Compare<float>(dragonAttackData.playerStructuresCount, playerStructuresCountCondition, playerStructuresCountEqualityCondition)) == false)
            {
                return false;
            }
            if ((EqualityTypeUtils.Compare<float>(dragonAttackData.structuresInMandatoryDestructionRadiusCount, playerStructuresInMandatoryDestructionRadiusCountCondition, playerStructuresInMandatoryDestructionRadiusCountEqualityCondition)) == false)
            {
                return false;
            }
            if ((EqualityTypeUtils.Compare<float>(dragonAttackData.targetCharactersInRegionCount, targetCharactersInRegionCountCondition, targetCharactersInRegionCountEqualityCondition)) == false)
            {
                return false;
            }
            if ((EqualityTypeUtils.Compare<float>(dragonAttackData.allCharactersInRegionCount, allCharactersInRegionCountCondition, allCharactersInRegionCountEqualityCondition)) == false)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Per-difficulty multipliers: healthRatio scales starting health once in Awake, and
    /// idleDurationRatio scales every idle period.
    /// </summary>
    [Serializable]
    public class DifficultyLevelData
    {
        public float healthRatio;
        public float idleDurationRatio;

        /// <summary>
        /// Neutral multipliers, used when no entry matches the difficulty level.
        /// </summary>
        public static DifficultyLevelData Default()
        {
            return new DifficultyLevelData()
            {
                healthRatio = 1f,
                idleDurationRatio = 1f
            };
        }
    }
}
