/*
 * Runs a large multi-segment enemy as a fixed-step state machine. It idles, burrows when no one is
 * near, stays underground and regenerates, resurfaces, fires a repeating cycle of configured
 * attacks and plays out its death. Child character segments are pinned at half health, and any
 * change to their health is moved onto this component's own Health. Haste and slow on the segments
 * scale the animation speed, head turning and attack pacing. Awake checks the references and
 * prepares every animation state before Start reads the segments, builds the orders menu and
 * subscribes to selection messages, which the destroy hook later removes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

public class HugeSpiderComponent : BaseDestroyableMonoBehaviour, IHealth
{
    public enum HugeSpiderState
    {
        Idling,
        Hiding,
        Showing,
        Attacking,
        Death,
        StayingUnderground,
    }

    [Serializable]
    public class SpiderAttack
    {
        public GameObject attackEffectPrefab;
        public GameObject attackObjectPrefab;
        public bool attachAttackEffect = true;
        public bool attachAttackObject;
        public int attacksCount = 1;
        public float attackInterval = 1.0f;
        public LookAtCharactersInTriggerComponent.TrackingMode attackMode;
        public AnimationClip attackClip;
        /// <summary>
        /// Fraction of attackClip, from 0 to 1, at which the effect and object are spawned; for
        /// example, 0.4 spawns them 40% of the way through the clip.
        /// </summary>
        public float attackInAnimationNomralizedPosition;

        public AnimationState AttackAnimationState
        {
            get;
            set;
        }
    }

    [Serializable]
    public class DifficultyLevelData
    {
        public float healthRatio;

        public static DifficultyLevelData Default()
        {
            return new DifficultyLevelData() { healthRatio = 1 };
        }
    }

    public Animation hugeSpiderAnimation;
    public Renderer hugeSpiderRenderer;
    public LookAtCharactersInTriggerComponent headLookAt;

    public AnimationClip baseAnimClip;
    public AnimationClip idleAnimClip;
    public AnimationClip hideAnimClip;
    public AnimationClip showAnimClip;
    public AnimationClip deathAnimClip;

    public Transform attackSource;
    public SpiderAttack[] spiderAttacks;

    public CharacterPredicatesCollection targets;
    public Transform soundPosition;

    public SoundInfoData ascendingFromGroundSound;

    public Material onSelectedAdditionalMaterial;

    public GameObject deathPrefab;
    public GameObjectsActivation activateOnDeath;
    public bool hideAfterDeath;

    /// <summary>
    /// Set from the difficulty-scaled health in Awake; Health is clamped to this value.
    /// </summary>
    private float maxHealth;

    public string displayName = "Huge Spider";
    public string displayNameKey = string.Empty;

    /// <summary>
    /// Starting health as serialized; Awake multiplies it by the difficulty health ratio before it
    /// becomes MaxHealth.
    /// </summary>
    public float health = 100.0f;

    public bool initialHidingAllowed = true;

    public bool playDeathAnim = true;

    /// <summary>
    /// Seconds between regeneration ticks while underground; each tick asks the first segment's AI
    /// to replenish regenAmmountPerTick.
    /// </summary>
    public float regenTickIntervalTime = 2;
    public int regenAmmountPerTick = 1;

    public DifficultyLevelData[] difficultyLevelData;

    private Animation HugeSpiderAnimation
    {
        get { return hugeSpiderAnimation; }
    }

    private AnimationState BaseAnimState
    {
        get; set;
    }

    private AnimationState IdleAnimState
    {
        get;
        set;
    }

    private AnimationState HideAnimState
    {
        get;
        set;
    }

    private AnimationState ShowAnimState
    {
        get;
        set;
    }

    private AnimationState DeathAnimState
    {
        get;
        set;
    }

    private HugeSpiderState CurrentState
    {
        get;
        set;
    }

    private IAnimationControllerBlender BlendAndPlayIdle
    {
        get;
        set;
    }

    private SoundInfo AscendingFromGroundSoundInfo
    {
        get;
        set;
    }

    private Dictionary<BlastSpellTargetDelegated, Transform> BlastReceivers
    {
        get;
        set;
    }

    public DetailedProgressBinding HealthProgress
    {
        get;
        protected set;
    }

    private IValueObject<bool> IsSelected
    {
        get;
        set;
    }

    public event EventHandler<ValueChangedEventArgs<float>> HealthChanged;

    public event EventHandler<ValueChangedEventArgs<bool>> IsHealthyChanged;

    public event EventHandler<ValueChangedEventArgs<float>> MaxHealthChanged;

    private ICharacter[] CharacterSegments
    {
        get;
        set;
    }

    private float CurrentTime
    {
        get;
        set;
    }

    private IVector3 SoundPosition
    {
        get;
        set;
    }

    private float CurrentSpeedRatio
    {
        get;
        set;
    }

    /// <summary>
    /// Wait between the end of one attack and the next, advanced only while idling. Its length is
    /// replaced by SetAttackData whenever the current attack changes.
    /// </summary>
    private Interval AttackInterval
    {
        get;
        set;
    }

    public bool HidingAllowed
    {
        get;
        set;
    }

    /// <summary>
    /// Head rotation coefficients as configured on headLookAt, kept so FixedUpdate can rescale them
    /// from these bases rather than compounding earlier scaling.
    /// </summary>
    private float BaseRotationToBaseSpeedCoef
    {
        get;
        set;
    }

    private float BaseRotationToTargetSpeedCoef
    {
        get;
        set;
    }

    private Interval RegenTickInterval
    {
        get;
        set;
    }

    private DifficultyLevelData CurrentDifficultyLevelData
    {
        get;
        set;
    }

    /// <summary>
    /// The difficulty level is clamped to the last entry, so with 3 entries level 5 uses entry 2.
    /// With an empty array the index becomes -1, and a negative level does too; both fall back to a
    /// ratio of 1.
    /// </summary>
    private DifficultyLevelData GetCurrentDifficultyLevelData()
    {
        int index = GameRoot.Instance.DifficultyLevelManager.DifficultyLevel;
        int validIndex = Mathf.Min(difficultyLevelData.Length - 1, index);
        if (validIndex >= 0)
        {
            return difficultyLevelData[validIndex];
        }
        return DifficultyLevelData.Default();
    }

    void Awake()
    {
        // Read first because the health scaling at the end of Awake depends on it.
        CurrentDifficultyLevelData = GetCurrentDifficultyLevelData();

        RegenTickInterval = new Interval(regenTickIntervalTime);
        HidingAllowed = initialHidingAllowed;
        AttackInterval = new Interval(1);
        CurrentSpeedRatio = 1.0f;

        DestroyableObjectComponent.AddToTarget(gameObject, this);

        IsSelected = new ValueObject<bool>(this, false);
        IsSelected.ValueChanged += IsSelected_Changed;

        if (onSelectedAdditionalMaterial == null)
        {
            throw new NullReferenceException("onSelectedAdditionalMaterial");
        }

        if (headLookAt == null)
        {
            throw new NullReferenceException("headLookAt");
        }

        // The head is aimed at the same target predicates as the attacks. Closest is only the
        // starting mode, since Start replaces it with the first attack's mode.
        headLookAt.targets = targets;
        headLookAt.trackingMode = LookAtCharactersInTriggerComponent.TrackingMode.Closest;

        BaseRotationToBaseSpeedCoef = headLookAt.rotationToBaseSpeedCoef;
        BaseRotationToTargetSpeedCoef = headLookAt.rotationToTargetSpeedCoef;

        if (hugeSpiderRenderer == null)
        {
            throw new NullReferenceException("hugeSpiderRenderer");
        }

        if (hugeSpiderAnimation == null)
        {
            throw new NullReferenceException("hugeSpiderAnimation");
        }

        if (attackSource == null)
        {
            throw new NullReferenceException("attackSource");
        }

        if (soundPosition == null)
        {
            throw new NullReferenceException("soundPosition");
        }

        SoundPosition = new Vector3Transform(soundPosition);

        if (baseAnimClip == null)
        {
            throw new NullReferenceException("baseAnimClip");
        }

        // Each clip gets the same treatment: it is registered on the Animation, left at zero
        // weight and disabled. The Update methods treat a disabled state as "not started yet" and
        // cross-fade into it the first time they see it.
        AnimationUtils.AddAnimationClipWhenDifferentOrMissing(HugeSpiderAnimation, baseAnimClip);
        BaseAnimState = HugeSpiderAnimation[baseAnimClip.name];
        BaseAnimState.wrapMode = WrapMode.Loop;
        BaseAnimState.weight = 0.0f;
        BaseAnimState.enabled = false;

        if (idleAnimClip == null)
        {
            throw new NullReferenceException("idleAnimClip");
        }

        AnimationUtils.AddAnimationClipWhenDifferentOrMissing(HugeSpiderAnimation, idleAnimClip);
        IdleAnimState = HugeSpiderAnimation[idleAnimClip.name];
        IdleAnimState.wrapMode = WrapMode.Loop;
        IdleAnimState.weight = 0.0f;
        IdleAnimState.enabled = false;

        if (hideAnimClip == null)
        {
            throw new NullReferenceException("hideAnimClip");
        }

        AnimationUtils.AddAnimationClipWhenDifferentOrMissing(HugeSpiderAnimation, hideAnimClip);
        HideAnimState = HugeSpiderAnimation[hideAnimClip.name];
        // ClampForever holds the last frame instead of stopping, so the state stays enabled and
        // its normalizedTime can reach 1, which the hide, show, death and attack steps wait for.
        HideAnimState.wrapMode = WrapMode.ClampForever;
        HideAnimState.weight = 0.0f;
        HideAnimState.enabled = false;

        if (showAnimClip == null)
        {
            throw new NullReferenceException("showAnimClip");
        }

        AnimationUtils.AddAnimationClipWhenDifferentOrMissing(HugeSpiderAnimation, showAnimClip);
        ShowAnimState = HugeSpiderAnimation[showAnimClip.name];
        ShowAnimState.wrapMode = WrapMode.ClampForever;
        ShowAnimState.weight = 0.0f;
        ShowAnimState.enabled = false;

        if (deathAnimClip == null)
        {
            throw new NullReferenceException("deathAnimClip");
        }

        AnimationUtils.AddAnimationClipWhenDifferentOrMissing(HugeSpiderAnimation, deathAnimClip);
        DeathAnimState = HugeSpiderAnimation[deathAnimClip.name];
        DeathAnimState.wrapMode = WrapMode.ClampForever;
        DeathAnimState.weight = 0.0f;
        DeathAnimState.enabled = false;

        // Attacks with no clip keep a null AttackAnimationState, and UpdateAttacking then fires
        // them at once instead of waiting on an animation.
        foreach (var spiderAttack in spiderAttacks)
        {
            if (spiderAttack.attackClip != null)
            {
                AnimationUtils.AddAnimationClipWhenDifferentOrMissing(HugeSpiderAnimation, spiderAttack.attackClip);
                spiderAttack.AttackAnimationState = HugeSpiderAnimation[spiderAttack.attackClip.name];
                spiderAttack.AttackAnimationState.wrapMode = WrapMode.ClampForever;
                spiderAttack.AttackAnimationState.weight = 0.0f;
                spiderAttack.AttackAnimationState.enabled = false;
            }
        }

        // The field is written directly because the Health setter clamps to MaxHealth, which is
        // still unset here.
        health = health * CurrentDifficultyLevelData.healthRatio;

        MaxHealth = Health;
        IsHealthy = true;
        // HealthProgress must exist before OnHealthChanged, which writes into it.
        HealthProgress = new DetailedProgressBinding(Health, MaxHealth);
        OnHealthChanged();
    }

    void Start()
    {
        if (!string.IsNullOrEmpty(displayNameKey))
        {
            displayName = GameRoot.Instance.TextManager.GetText(displayNameKey);
        }

        // Segments are collected in Start, after the children's Awake. The speed, regeneration and
        // attack code all index or iterate CharacterSegments.
        InitializeCharacterSegments();

        AscendingFromGroundSoundInfo = new SoundInfo(ascendingFromGroundSound, true);

        // The menu provider is added and initialized in one step, because its own start check
        // throws unless Initialize has already run.
        HugeSpiderOrdersMenuModelProviderComponent ordersMenuModelProvider = gameObject.AddComponent<HugeSpiderOrdersMenuModelProviderComponent>();
        ordersMenuModelProvider.Initialize(this, displayName);

        Messenger.AddListener<ValueChangedMessage<GameObject>>(MessangerMessage.SelectedObjectChanged, SelectedObject_Changed);

        // Sets AttacksLeft, the attack interval and the tracking mode for attack 0; with no
        // attacks those keep their Awake values.
        if (spiderAttacks.Length > 0)
        {
            SetAttackData(spiderAttacks[0]);
        }
        CurrentState = HugeSpiderState.Idling;
    }

    private void SelectedObject_Changed(ValueChangedMessage<GameObject> message)
    {
        // Only the selection of this exact GameObject counts; selecting anything else, including a
        // child segment, clears the flag.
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

    private void ShowSelectionIndication()
    {
        if (hugeSpiderRenderer != null)
        {
            // The extra material is appended on select and every copy of it is removed on
            // deselect, so the renderer's own materials are left as they were.
            hugeSpiderRenderer.sharedMaterials = ArrayTools.PushLast(hugeSpiderRenderer.sharedMaterials, onSelectedAdditionalMaterial);
        }
    }

    private void HideSelectionIndication()
    {
        if (hugeSpiderRenderer != null)
        {
            hugeSpiderRenderer.sharedMaterials = ArrayTools.RemoveAll(hugeSpiderRenderer.sharedMaterials, onSelectedAdditionalMaterial);
        }
    }

    public bool IsDead
    {
        get
        {
            // An exact comparison works because the Health setter clamps at 0, so damage past zero
            // lands on exactly 0.
            return Health == 0.0f;
        }
    }

    public bool IsHealthy
    {
        get;
        protected set;
    }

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

    public float Health
    {
        get
        {
            return health;
        }

        // Values are clamped to [0, MaxHealth]. An unchanged result raises no events; otherwise
        // the progress binding is updated first, then HealthChanged, then IsHealthyChanged only
        // when crossing full health.
        set
        {
            value = Mathf.Clamp(value, 0.0f, MaxHealth);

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

    public bool IsInNeedForRecovery
    {
        get
        {
            return false;
        }
    }

    private void OnHealthChanged()
    {
        HealthProgress.CurrentValue = Health;
    }

    private void InitializeCharacterSegments()
    {
        // Each ICharacterComponent found below this transform becomes a segment; its Character is
        // taken and kept as a flat array.
        var list = ObjectUtils.FindComponentsDown<ICharacterComponent>(transform);
        CharacterSegments = list.ConvertAll(x => x.Character).ToArray();

        DestroyableComposition destroyables = new DestroyableComposition();
        destroyables.Add(this);

        foreach (var segment in CharacterSegments)
        {
            // Segments sit at half of their own maximum, so both damage and healing show up as a
            // change that Segment_HealthChanging can measure.
            segment.CharacterModel.Health = segment.CharacterModel.MaxHealth * 0.5f;
            segment.CharacterModel.HealthChanging += Segment_HealthChanging;

            destroyables.Add(segment);
        }
    }

    /// <summary>
    /// Moves a segment's health change onto the spider and holds the segment in place. For example,
    /// a segment with max 100 sits at 50; damage to 30 gives a change of -20, the segment stays at
    /// 50 and the spider loses 20. The sender must be an AnimalModelComponent.
    /// </summary>
    private void Segment_HealthChanging(object sender, ValueChangingEventArgs<float> args)
    {
        float change = args.Value - ((AnimalModelComponent)sender).Health;
        args.Value = (((AnimalModelComponent)sender).MaxHealth * 0.5f);
        Health += change;
    }

    private bool isEnabled = true;

    private void SetSegmentsEnabled(bool enabled)
    {
        // Cached so repeated calls from the Death and Hiding steps don't touch every segment each
        // frame.
        if (enabled == isEnabled) return;

        isEnabled = enabled;

        foreach (var segment in CharacterSegments)
        {
            segment.Enabled = enabled;
        }
    }

    void FixedUpdate()
    {
        float deltaTime = Time.fixedDeltaTime;

        CurrentTime += deltaTime;

        float slowValue = 0;
        int slowCount = 0;

        float hasteValue = 0;
        int hasteCount = 0;

        foreach (var segment in CharacterSegments)
        {
            if (segment.CharacterModel.IsSlowed.Value)
            {
                slowCount++;
                slowValue += segment.CharacterModel.SlowValue;
            }
            if (segment.CharacterModel.IsHasted.Value)
            {
                hasteCount++;
                hasteValue += segment.CharacterModel.HasteValue;
            }
        }

        int segmentCount = CharacterSegments.Length;
        // Haste and slow are averaged over all segments, not only the affected ones. With 4
        // segments, two slowed by 0.2 and one hasted by 0.5, the ratio is 1 + 0.5/4 - 0.4/4 =
        // 1.025. The count guards keep the division from running when there are no segments.
        float ratio = 1.0f + (hasteCount > 0 ? hasteValue / segmentCount : 0) - (slowCount > 0 ? slowValue / segmentCount : 0);

        // Only changes are pushed, scaling the head turn rates and the idle, hide and show speeds.
        // Death and attack clips keep their own speed.
        if (CurrentSpeedRatio != ratio)
        {
            CurrentSpeedRatio = ratio;

            headLookAt.rotationToBaseSpeedCoef = BaseRotationToBaseSpeedCoef * ratio;
            headLookAt.rotationToTargetSpeedCoef = BaseRotationToTargetSpeedCoef * ratio;

            IdleAnimState.speed = ratio;
            HideAnimState.speed = ratio;
            ShowAnimState.speed = ratio;
        }

        switch (CurrentState)
        {
            case HugeSpiderState.Death: 
                UpdateDeath(deltaTime); 
                break;
            case HugeSpiderState.Idling: 
                UpdateIdling(deltaTime); 
                break;
            case HugeSpiderState.Hiding: 
                UpdateHiding(deltaTime); 
                break;
            case HugeSpiderState.StayingUnderground: 
                UpdateStayingUnderground(deltaTime); 
                break;
            case HugeSpiderState.Showing: 
                UpdateShowing(deltaTime); 
                break;
            case HugeSpiderState.Attacking: 
                UpdateAttacking(deltaTime); 
                break;
        }
    }

    private bool deathAnimationCompleted;
    private bool deathHideAnimationCompleted;
    private bool activateOnDeathPerformed;

    /// <summary>
    /// Runs every fixed step while dead. The death clip plays first, then the hide clip if enabled,
    /// and each returns early until its normalizedTime reaches 1. The completion flags stop a
    /// finished clip from being restarted. Without a deathPrefab nothing further happens after
    /// that.
    /// </summary>
    private void UpdateDeath(float dTime)
    {
        headLookAt.trackObjects = false;

        SetSegmentsEnabled(false);

        if (!activateOnDeathPerformed)
        {
            // The flag keeps the objects from being activated again on later fixed steps.
            activateOnDeathPerformed = true;
            activateOnDeath.Activate();
        }

        // Death animation
        if (playDeathAnim && DeathAnimState != null && !deathAnimationCompleted)
        {
            if (!DeathAnimState.enabled)
            {
                HugeSpiderAnimation.CrossFade(DeathAnimState.name, 0.5f);
                HugeSpiderAnimation.Sample();
            }

            if (DeathAnimState.normalizedTime < 1.0f)
            {
                return;
            }
            else
            {
                deathAnimationCompleted = true;
            }
        }

        // Hide animation
        if (hideAfterDeath && HideAnimState != null && !deathHideAnimationCompleted)
        {
            if (!HideAnimState.enabled)
            {
                HugeSpiderAnimation.CrossFade(HideAnimState.name, 0.5f);
                HugeSpiderAnimation.Sample();
            }

            if (HideAnimState.normalizedTime < 1.0f)
            {
                return;
            }
            else
            {
                deathHideAnimationCompleted = true;
            }
        }

        // Death prefab
        if (deathPrefab != null)
        {
            Instantiate(deathPrefab, transform.position, transform.rotation);
            Destroy();
        }
    }

    private void UpdateIdling(float dTime)
    {
        if (!IdleAnimState.enabled)
        {
            HugeSpiderAnimation.CrossFade(IdleAnimState.name, 0.5f);
            HugeSpiderAnimation.Sample();
        }

        // No transition is chosen until the idle cross-fade has fully replaced the previous clip.
        if (IdleAnimState.enabled && IdleAnimState.weight < 1.0f) // Still blending in idle
        {
            return;
        }

        // Hiding takes priority when allowed, nothing is in the observed region and the spider is
        // alive; otherwise death, then attack. The attack interval is advanced before the target
        // check, so it keeps counting even with nothing tracked, scaled by the speed ratio so
        // haste shortens it.
        if (HidingAllowed && headLookAt.CharactersInObservedRegionCount == 0 && !IsDead)
        {
            CurrentState = HugeSpiderState.Hiding;
        }
        else if (IsDead)
        {
            CurrentState = HugeSpiderState.Death;
        }
        else if (AttackInterval.Update(dTime * CurrentSpeedRatio) > 0 && headLookAt.CurrentTrackedCharacter != null)
        {
            CurrentState = HugeSpiderState.Attacking;
        }
    }

    private void UpdateHiding(float dTime)
    {
        if (!HideAnimState.enabled)
        {
            HugeSpiderAnimation.CrossFade(HideAnimState.name, 0.5f);
            HugeSpiderAnimation.Sample();

            // Tracking stops as soon as the burrow starts so the head doesn't follow targets while
            // sinking.
            headLookAt.trackObjects = false;
        }

        if (HideAnimState.normalizedTime >= 1.0f)
        {
            // Segments are disabled only once fully underground, so they can still be hit during
            // the hide clip.
            if (isEnabled) SetSegmentsEnabled(false);
            CurrentState = HugeSpiderState.StayingUnderground;
        }
    }

    private void UpdateStayingUnderground(float dTime)
    {
        if (!HidingAllowed)
        {
            CurrentState = HugeSpiderState.Showing;
        }
        else
        {
            // Regeneration runs only while hiding stays allowed. It goes through the first
            // segment's AI, so at least one segment must exist, and it stops once health is back
            // to full.
            if (RegenTickInterval.Update(dTime) > 0)
            {
                if (!IsHealthy)
                {
                    var ai = CharacterSegments[0].AgentAI as IStatusAI;
                    if (ai != null)
                    {
                        ai.ReplenishHealth(regenAmmountPerTick);
                    }
                }
            }

            if (headLookAt.CharactersInObservedRegionCount > 0)
            {
                CurrentState = HugeSpiderState.Showing;
            }
        }
    }

    private void UpdateShowing(float dTime)
    {
        if (!ShowAnimState.enabled)
        {
            // A longer one-second blend than the other transitions. Segments are re-enabled right
            // away, while tracking stays off until the clip ends.
            HugeSpiderAnimation.CrossFade(ShowAnimState.name, 1.0f);
            HugeSpiderAnimation.Sample();

            SetSegmentsEnabled(true);
            headLookAt.trackObjects = false;
        }

        if (ShowAnimState.normalizedTime >= 1.0f)
        {
            headLookAt.trackObjects = true;
            CurrentState = HugeSpiderState.Idling;
        }
    }

    private int CurrentSpiderAttackIndex
    {
        get;
        set;
    }

    private int AttacksLeft
    {
        get;
        set;
    }

    private bool CurrentAnimationAttackPerformed
    {
        get;
        set;
    }

    private void UpdateAttacking(float dTime)
    {
        if (spiderAttacks.Length <= 0)
        {
            CurrentState = HugeSpiderState.Idling;
            return;
        }

        bool attackPass = true;

        SpiderAttack spiderAttack = spiderAttacks[CurrentSpiderAttackIndex];

        if (spiderAttack.AttackAnimationState != null)
        {
            attackPass = false;

            if (!spiderAttack.AttackAnimationState.enabled)
            {
                HugeSpiderAnimation.CrossFade(spiderAttack.AttackAnimationState.name, 0.5f);
                HugeSpiderAnimation.Sample();
            }

            // The flag keeps the spawn to one per play, even though normalizedTime stays past the
            // threshold on later steps.
            if (!CurrentAnimationAttackPerformed && spiderAttack.AttackAnimationState.normalizedTime >= spiderAttack.attackInAnimationNomralizedPosition)
            {
                CurrentAnimationAttackPerformed = true;
                attackPass = true;
            }
        }

        // Attacks without a clip reach this on their first step; animated ones reach it only on
        // the step that crosses the threshold.
        if (attackPass)
        {
            var attackEffectPrefab = spiderAttack.attackEffectPrefab;
            if (attackEffectPrefab != null)
            {
                var attackEffect = Instantiate(attackEffectPrefab, attackSource.position, attackSource.rotation) as GameObject;
                if (spiderAttack.attachAttackEffect)
                {
                    attackEffect.transform.parent = attackSource;
                }
            }

            var attackObjectPrefab = spiderAttack.attackObjectPrefab;
            if (attackObjectPrefab != null)
            {
                var attackObject = Instantiate(attackObjectPrefab, attackSource.position, attackSource.rotation) as GameObject;

                var projectile = attackObject.GetComponent<ProjectileObjectComponent>();
                if (projectile != null)
                {
                    // Projectiles are given the first segment as their source character.
                    projectile.Initialize(CharacterSegments[0]);
                }

                if (spiderAttack.attachAttackObject)
                {
                    attackObject.transform.parent = attackSource;
                }
            }
        }

        // The attack stays current until its clip finishes, and then control returns to idling,
        // which waits for the interval again.
        if (spiderAttack.AttackAnimationState != null && spiderAttack.AttackAnimationState.normalizedTime < 1.0f)
        {
            return;
        }

        // Attacks repeat attacksCount times and then advance, wrapping to the start. For example,
        // A with a count of 2 and B with a count of 1 play as A, A, B, A, A, B.
        AttacksLeft--;
        if (AttacksLeft <= 0)
        {
            CurrentSpiderAttackIndex++;
            if (CurrentSpiderAttackIndex >= spiderAttacks.Length)
            {
                CurrentSpiderAttackIndex = 0;
            }

            SetAttackData(spiderAttacks[CurrentSpiderAttackIndex]);
        }

        CurrentAnimationAttackPerformed = false;

        CurrentState = HugeSpiderState.Idling;
    }

    private void SetAttackData(SpiderAttack spiderAttack)
    {
        AttacksLeft = spiderAttack.attacksCount;
        AttackInterval.IntervalValue = spiderAttack.attackInterval;
        headLookAt.trackingMode = spiderAttack.attackMode;
    }

    protected override void OnDestroyInDestroyable()
    {
        base.OnDestroyInDestroyable();

        // Removes the listener added in Start before the GameObject is destroyed.
        Messenger.RemoveListener<ValueChangedMessage<GameObject>>(MessangerMessage.SelectedObjectChanged, SelectedObject_Changed);

        Destroy(gameObject);
    }
}
