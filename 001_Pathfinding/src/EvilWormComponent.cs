/*
 * Runs a burrowing enemy as a per-frame state machine. In its cave cycle it idles, hides, travels
 * underground, and surfaces at random walkable cells to look for prey. It then either strikes a
 * chosen target or returns to its cave. Awake checks the required references, registers every
 * animation clip as a disabled zero-weight state, and scales health and idle length by the current
 * difficulty entry. Start gathers the child character segments, which act as damage proxies
 * feeding this component's Health. Update averages haste and slow across segments into one
 * animation speed, then dispatches to the Update* method for CurrentState; Interval objects time
 * idling and underground travel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CustomConverter = System.Converter<ICharacterComponent, ICharacter>;
using Random = UnityEngine.Random;

public class EvilWormComponent : BaseDestroyableMonoBehaviour, IHealth
{
	/// <summary>
	/// Cave cycle is ShowingOutOfHole, Idling, HidingIntoHole; hunting cycle is
	/// AscendingFromGround, Searching, DescendingIntoGround, optionally Attacking, then back to
	/// ShowingOutOfHole. Death is entered only from ShowingOutOfHole or Idling once Health is 0.
	/// </summary>
	public enum EvilEarthwormState
	{
		ShowingOutOfHole,
		Idling,
		HidingIntoHole,
		AscendingFromGround,
		Searching,
		DescendingIntoGround,
		Attacking,
		Death,
	}

	/// <summary>
	/// Per-difficulty multipliers: healthRatio scales the starting health once in Awake,
	/// idleDurationRatio scales the idle curve value every frame.
	/// </summary>
	[Serializable]
	public class DifficultyLevelData
	{
		public float healthRatio;
		public float idleDurationRatio;

		/// <summary>
		/// Identity multipliers, used when no entry exists for the current difficulty.
		/// </summary>
		public static DifficultyLevelData Default()
		{
			return new DifficultyLevelData()
			{
				healthRatio = 1.0f,
				idleDurationRatio = 1.0f,
			};
		}
	}

	public Transform evilEarthwormModel;
	public GenericCharacterComponent targetSegment;

	public AnimationClip baseAnimClip;
	public AnimationClip outofCaveAnimClip;
	public AnimationClip idleAnimClip;
	public AnimationClip intoCaveAnimClip;
	public AnimationClip ascendFromGroundAnimClip;
	public AnimationClip lookAroundAnimClip;
	public AnimationClip descendIntoGroundAnimClip;
	public AnimationClip attackAnimClip;

	public GameObject emergingEffectPrefab;
	public GameObject attackingEffectPrefab;

	public CharacterPredicatesCollection targets;
	public Transform eyeTransform;
	public LayerMask sightOcclusionLayerMask;
	public LayerMask SightOcclusionLayerMask
	{
		get
		{
			return sightOcclusionLayerMask;
		}
	}

	/// <summary>
	/// Upper bound of the random starting CurrentTime, which shifts where on the idleDuration curve
	/// this worm begins.
	/// </summary>
	public float initialCurrentTimeMaxRandom = 0;
	public CollisionEventsComponent mouthCollisionEvents;
	public SoundInfoData eatSound;
	public SoundInfoData damageReceivedSound;
	public SoundInfoData ascendingFromGroundSound;

	public Material onSelectedAdditionalMaterial;
	public string displayName = "Evil Earthworm";
	/// <summary>
	/// When non-empty, Start replaces displayName with the localized text for this key before the
	/// orders menu receives it.
	/// </summary>
	public string displayNameKey = string.Empty;
	/// <summary>
	/// Serialized starting value; Awake multiplies it by healthRatio and then adopts the result as
	/// MaxHealth.
	/// </summary>
	public float health = 100f;
	public bool stopIdlingOnDamage;

	public EvilWormComponent.DifficultyLevelData[] difficultyLevelData;
	/// <summary>
	/// Clamps the difficulty level to the last entry. With 3 entries and level 5, Min(2, 5) picks
	/// index 2. An empty array gives Min(-1, level), which is negative, and so does a negative
	/// level; both fall back to Default.
	/// </summary>
	EvilWormComponent.DifficultyLevelData GetCurrentDifficultyLevelData()
	{
		int currentDifficultyLevel = GameRoot.Instance.DifficultyLevelManager.DifficultyLevel;
		int clampedCurrentDifficultyLevelInclusive = Mathf.Min(difficultyLevelData.Length - 1,
		                                                       currentDifficultyLevel);

		if (clampedCurrentDifficultyLevelInclusive >= 0)
		{
			return difficultyLevelData[clampedCurrentDifficultyLevelInclusive];
		}

		return DifficultyLevelData.Default();
	}
	
	public GameObject deathPrefab;
	public IZoneComponent zone;
	public GameObjectsActivation activateOnDeath;

	/// <summary>
	/// The tagsChange value of each mask is cast to uint for walkability checks. The searching mask
	/// picks surfacing cells; the attacking mask filters target positions and attack cells.
	/// </summary>
	[UnityEngine.SerializeField] [HideInInspector]
	public Pathfinding.TagMask searchingCellsMask;
	[UnityEngine.SerializeField] [HideInInspector]
	public Pathfinding.TagMask attackingCellsMask;

	public float searchingRange = 10f;
	public bool sightCanBeOccluded = true;
	/// <summary>
	/// Maps elapsed CurrentTime in seconds to idle length: by default 60 s at time 0 down to 10 s
	/// at 300 s. At 150 s, for example, that gives 35 s before idleDurationRatio is applied.
	/// </summary>
	public AnimationCurve idleDuration = AnimationCurve.Linear(0, 60, 5 * 60, 10);
	/// <summary>
	/// Length of the single UndergroundMovementInterval shared by the hiding, descending and
	/// attacking waits.
	/// </summary>
	public float undergroundMovementTime = 2;
	public float refreshFearIntervalTime = 0.5f;
	/// <summary>
	/// Compared against Random.value when no attack happens: with 0.2, about one in five such
	/// decisions returns to the cave instead of searching again.
	/// </summary>
	public float whenNoPrayFoundBackToCavePropability = 0.2f;
	public bool damagePreventsAttacking = true;

	public bool idleAfterAttacksPrevented = true;
	/// <summary>
	/// When idleAfterAttacksPrevented is set, this many damage-prevented attacks since the last
	/// idle send the worm back to its cave.
	/// </summary>
	public int idleAfterAttacksPreventedCount = 3;

	/// <summary>
	/// State handles cached in Awake by clip name; their enabled flag tells each Update* method
	/// whether its clip still has to be started.
	/// </summary>
	AnimationState BaseAnimState { get; set; }
	AnimationState OutofCaveAnimState { get; set; }
	AnimationState IdleAnimState { get; set; }
	AnimationState IntoCaveAnimState { get; set; }
	AnimationState AscendFromGroundAnimState { get; set; }
	AnimationState LookAroundAnimState { get; set; }
	AnimationState DescendIntoGroundAnimState { get; set; }
	AnimationState AttackAnimState { get; set; }

	EvilEarthwormState CurrentState { get; set; }

	Animation EvilEarthwormAnimation { get; set; }

	IAnimationControllerBlender BlendAndPlayIdle { get; set; }
	Interval IdleInterval { get; set; }
	Interval UndergroundMovementInterval { get; set; }
	Interval RefreshFearInterval { get; set; }
	
	Vector3 CurrentSearchingPosition { get; set; }
	Vector3 CurrentAttackingPosition { get; set; }

	ICharacter TargetCharacter { get; set; }
	SoundInfo EatSoundInfo { get; set; }
	SoundInfo AscendingFromGroundSoundInfo { get; set; }

	Dictionary<BlastSpellTargetDelegated, Transform> BlastReceivers { get; set; }

	/// <summary>
	/// Mirrors Health for display; OnHealthChanged keeps CurrentValue in step.
	/// </summary>
	public DetailedProgressBinding HealthProgress { get; protected set; }
	/// <summary>
	/// Set from the global selected-object message; its change handler adds or removes the
	/// selection material.
	/// </summary>
	IValueObject<bool> IsSelected { get; set; }


	void Awake()
	{
		// Must run before the health and idle interval are scaled further down.
		CurrentDifficultyLevelData = GetCurrentDifficultyLevelData();
		// Starting at 1 means Update only writes clip speeds once haste or slow actually changes
		// the average.
		CurrentAnimationsSpeed = 1.0f;

		DestroyableObjectComponent.AddToTarget(gameObject, this);

		IsSelected = new ValueObject<bool>(this, false);
		IsSelected.ValueChanged += IsSelected_Changed;
		
		// Missing references throw here so a misconfigured prefab fails on spawn rather than
		// inside a state handler later.
		if (onSelectedAdditionalMaterial == null)
		{
			throw new NullReferenceException("onSelectedAdditionalMaterial");
		}

		if (mouthCollisionEvents == null)
		{
			throw new NullReferenceException("mouthCollisionEvents");
		}

		mouthCollisionEvents.CollisionEnter += MouthCollisionEvents_CollisionEnter;

		if (evilEarthwormModel == null)
		{
			throw new NullReferenceException("evilEarthwormModel");
		}

		if (eyeTransform == null)
		{
			throw new NullReferenceException("eyeTransform");
		}

		if (evilEarthwormModel.animation == null)
		{
			throw new GameException("Missing Animation component on evilEarthwormModel");
		}

		EvilEarthwormAnimation = evilEarthwormModel.animation;

		if (baseAnimClip == null)
		{
			throw new NullReferenceException("baseAnimClip");
		}

		// Follows the mouth transform; the damage and ascending sounds are placed here.
		SoundPosition = new Vector3Transform(mouthCollisionEvents.transform);

		// Each clip follows the same pattern: it is added if absent or different, its state is
		// cached, and weight 0 plus disabled keep it silent until a state handler plays it.
		// ClampForever on the one-shot clips holds the last frame while normalizedTime keeps
		// rising past 1, which the >= 1 checks rely on.
		AnimationUtils.AddAnimationClipWhenDifferentOrMissing(EvilEarthwormAnimation, baseAnimClip);
		BaseAnimState = EvilEarthwormAnimation[baseAnimClip.name];
		BaseAnimState.wrapMode = WrapMode.Loop;
		BaseAnimState.weight = 0;
		BaseAnimState.enabled = false;

		if (outofCaveAnimClip == null)
		{
			throw new NullReferenceException("outofCaveAnimClip");
		}

		AnimationUtils.AddAnimationClipWhenDifferentOrMissing(EvilEarthwormAnimation, outofCaveAnimClip);
		OutofCaveAnimState = EvilEarthwormAnimation[outofCaveAnimClip.name];
		OutofCaveAnimState.wrapMode = WrapMode.ClampForever;
		OutofCaveAnimState.weight = 0;
		OutofCaveAnimState.enabled = false;

		if (idleAnimClip == null)
		{
			throw new NullReferenceException("idleAnimClip");
		}

		AnimationUtils.AddAnimationClipWhenDifferentOrMissing(EvilEarthwormAnimation, idleAnimClip);
		IdleAnimState = EvilEarthwormAnimation[idleAnimClip.name];
		IdleAnimState.wrapMode = WrapMode.Loop;
		IdleAnimState.weight = 0;
		IdleAnimState.enabled = false;

		if (intoCaveAnimClip == null)
		{
			throw new NullReferenceException("intoCaveAnimClip");
		}

		AnimationUtils.AddAnimationClipWhenDifferentOrMissing(EvilEarthwormAnimation, intoCaveAnimClip);
		IntoCaveAnimState = EvilEarthwormAnimation[intoCaveAnimClip.name];
		IntoCaveAnimState.wrapMode = WrapMode.ClampForever;
		IntoCaveAnimState.weight = 0;
		IntoCaveAnimState.enabled = false;

		if (ascendFromGroundAnimClip == null)
		{
			throw new NullReferenceException("ascendFromGroundAnimClip");
		}

		AnimationUtils.AddAnimationClipWhenDifferentOrMissing(EvilEarthwormAnimation, ascendFromGroundAnimClip);
		AscendFromGroundAnimState = EvilEarthwormAnimation[ascendFromGroundAnimClip.name];
		AscendFromGroundAnimState.wrapMode = WrapMode.ClampForever;
		AscendFromGroundAnimState.weight = 0;
		AscendFromGroundAnimState.enabled = false;

		if (lookAroundAnimClip == null)
		{
			throw new NullReferenceException("lookAroundAnimClip");
		}

		AnimationUtils.AddAnimationClipWhenDifferentOrMissing(EvilEarthwormAnimation, lookAroundAnimClip);
		LookAroundAnimState = EvilEarthwormAnimation[lookAroundAnimClip.name];
		LookAroundAnimState.wrapMode = WrapMode.ClampForever;
		LookAroundAnimState.weight = 0;
		LookAroundAnimState.enabled = false;

		if (descendIntoGroundAnimClip == null)
		{
			throw new NullReferenceException("descendIntoGroundAnimClip");
		}

		AnimationUtils.AddAnimationClipWhenDifferentOrMissing(EvilEarthwormAnimation, descendIntoGroundAnimClip);
		DescendIntoGroundAnimState = EvilEarthwormAnimation[descendIntoGroundAnimClip.name];
		DescendIntoGroundAnimState.wrapMode = WrapMode.ClampForever;
		DescendIntoGroundAnimState.weight = 0;
		DescendIntoGroundAnimState.enabled = false;

		if (attackAnimClip == null)
		{
			throw new NullReferenceException("attackAnimClip");
		}

		AnimationUtils.AddAnimationClipWhenDifferentOrMissing(EvilEarthwormAnimation, attackAnimClip);
		AttackAnimState = EvilEarthwormAnimation[attackAnimClip.name];
		AttackAnimState.wrapMode = WrapMode.ClampForever;
		AttackAnimState.weight = 0;
		AttackAnimState.enabled = false;

		// For example, with CurrentTime 0 and idleDurationRatio 0.5 the first idle lasts 60 * 0.5
		// = 30 s.
		CurrentTime = Random.value * initialCurrentTimeMaxRandom;
		IdleInterval = new Interval(idleDuration.Evaluate(CurrentTime) * CurrentDifficultyLevelData.idleDurationRatio);
		UndergroundMovementInterval = new Interval(undergroundMovementTime);
		RefreshFearInterval = new Interval(refreshFearIntervalTime);

		// Writes the field directly, so no clamp applies while MaxHealth is still 0. For example,
		// 100 * 1.5 gives 150, which the next line copies into MaxHealth.
		health = health * CurrentDifficultyLevelData.healthRatio;

		MaxHealth = Health;
		IsHealthy = true;
		HealthProgress = new DetailedProgressBinding(Health, MaxHealth);

		// Pushes the initial value; it must follow the creation of HealthProgress, which it
		// dereferences.
		OnHealthChanged();
	}

	void Start()
	{
		if (!string.IsNullOrEmpty(displayNameKey))
		{
			displayName = GameRoot.Instance.TextManager.GetText(displayNameKey);
		}

		// Segments must exist before the first Update, which iterates them every frame.
		InitializeCharacterSegments();

		EatSoundInfo = new SoundInfo(eatSound, true);
		AscendingFromGroundSoundInfo = new SoundInfo(ascendingFromGroundSound, true);

		EvilWormOrdersMenuModelProviderComponent evilWormOrdersMenuModelProvider = gameObject.AddComponent<EvilWormOrdersMenuModelProviderComponent>();
		evilWormOrdersMenuModelProvider.Initialize(this, displayName);

		// Removed again in OnDestroyInDestroyable.
		Messenger.AddListener<ValueChangedMessage<GameObject>>(MessangerMessage.SelectedObjectChanged, SelectedObject_Changed);

		CurrentState = EvilWormComponent.EvilEarthwormState.Idling;

		// Every AttackTargetComponent under this object is pointed at the attack target of
		// targetSegment's agent root, so attacks aimed at any part resolve to that one target.
		if(targetSegment != null)
		{
			IAttackTarget targetSegementAttackTarget = 
				targetSegment.Character.AgentRoot.GetComponent<IAttackTargetComponent>().AttackTarget;

			List<AttackTargetComponent> attackTargetComponents = ObjectUtils.FindComponentsDown<AttackTargetComponent>(transform);
			foreach (AttackTargetComponent attackTargetComponent in attackTargetComponents)
			{
				attackTargetComponent.SetAttackTarget(targetSegementAttackTarget);
			}
		}
	}

	void SelectedObject_Changed(ValueChangedMessage<GameObject> message)
	{
		// Selecting any other object, or none, yields false and hides the indication.
		IsSelected.Value = message.Value == gameObject;
	}

	void IsSelected_Changed(object sender, ValueChangedEventArgs<bool> args)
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
	/// Appends the extra material to the first renderer found under the model;
	/// HideSelectionIndication removes every copy of it from the same renderer.
	/// </summary>
	void ShowSelectionIndication()
	{
		Renderer renderer = ObjectUtils.FindComponentDown<Renderer>(evilEarthwormModel);

		if (renderer != null)
		{
			renderer.sharedMaterials = ArrayTools.PushLast(renderer.sharedMaterials, onSelectedAdditionalMaterial);
		}
	}

	void HideSelectionIndication()
	{
		Renderer renderer = ObjectUtils.FindComponentDown<Renderer>(evilEarthwormModel);

		if (renderer != null)
		{
			renderer.sharedMaterials = ArrayTools.RemoveAll(renderer.sharedMaterials, onSelectedAdditionalMaterial);
		}
	}

	/// <summary>
	/// Tracks the last value pushed to the segments so SetSegmentsEnabled can skip the loop when
	/// nothing changes.
	/// </summary>
	bool isEnabled = true;
	
	public event EventHandler ShowingOutOfHole;
	public event EventHandler<ValueChangedEventArgs<float>> HealthChanged;
	public event EventHandler<ValueChangedEventArgs<bool>> IsHealthyChanged;
	public event EventHandler<ValueChangedEventArgs<float>> MaxHealthChanged;

	/// <summary>
	/// An exact comparison works because the Health setter clamps to [0, MaxHealth], so any
	/// overkill lands on exactly 0.
	/// </summary>
	public bool IsDead
	{
		get
		{
			return Health == 0f;
		}
	}

	float maxHealth;
	public bool IsHealthy { get; protected set; }
	public float MaxHealth
	{
		get
		{
			return maxHealth;
		}
		// Raises MaxHealthChanged only on a real change; the current health is not re-clamped
		// here.
		set
		{
			if (value == maxHealth)
			{
				return;
			}

			maxHealth = value;

			if (MaxHealthChanged != null) MaxHealthChanged(this, new ValueChangedEventArgs<float>(maxHealth));
		}
	}

	public float Health
	{
		get
		{
			return health;
		}
		// Clamps, ignores no-ops, then updates progress, raises HealthChanged, and recomputes
		// IsHealthy. With MaxHealth 100, setting -20 stores 0 and setting 150 stores 100, which
		// makes IsHealthy true.
		set
		{
			value = Mathf.Clamp(value, 0f, MaxHealth);

			if (health == value)
			{
				return;
			}

			health = value;

			OnHealthChanged();

			if (HealthChanged != null) HealthChanged(this, new ValueChangedEventArgs<float>(health));

			float maxHealth = MaxHealth;
			bool isHealthy = Health >= maxHealth;

			if (IsHealthy != isHealthy)
			{
				IsHealthy = isHealthy;

				if (IsHealthyChanged != null) IsHealthyChanged(this, new ValueChangedEventArgs<bool>(isHealthy));
			}
		}
	}

	public bool IsInNeedForRecovery
	{
		get
		{
			// Always false, so this worm never reports itself as needing recovery.
			return false;
		}
	}

	void OnHealthChanged()
	{
		HealthProgress.CurrentValue = Health;
	}

	ICharacter[] CharacterSegments { get; set; }

	bool IdlingInterrupted { get; set; }
	float CurrentTime { get; set; }

	ISoundData DamageReceivedSoundData { get; set; }
	IVector3 SoundPosition { get; set; }
	/// <summary>
	/// Reset to 0 whenever idling ends; incremented for each attack blocked by damage.
	/// </summary>
	int CurrentPreventedAttacksAfterIdling { get; set; }

	float CurrentAnimationsSpeed { get; set; }
	DifficultyLevelData CurrentDifficultyLevelData { get; set; }
	/// <summary>
	/// Every segment is pinned at half its max health and its HealthChanging handler is hooked, so
	/// hits on segments become damage to this component. Each segment is also added to a
	/// DestroyableComposition together with this component.
	/// </summary>
	void InitializeCharacterSegments()
	{
		List<ICharacterComponent> characterComponents = ObjectUtils.FindComponentsDown<ICharacterComponent>(transform);
		CharacterSegments = characterComponents.ConvertAll(new CustomConverter( x => x.Character )).ToArray();

		DestroyableComposition destroyableComposition = new DestroyableComposition();
		destroyableComposition.Add(this);

		foreach (ICharacter characterSegment in CharacterSegments)
		{
			characterSegment.CharacterModel.Health = characterSegment.CharacterModel.MaxHealth * 0.5f;
			characterSegment.CharacterModel.HealthChanging += Segment_HealthChanging;
			destroyableComposition.Add(characterSegment);
		}
	}

	/// <summary>
	/// args.Value is the segment's proposed health. The difference from its current health is the
	/// damage, and the proposal is reset to half max. With max 200, current 100 and a hit to 70,
	/// damageDone is -30, the segment stays at 100 and Health drops by 30. The half-max pin leaves
	/// room for both damage and healing every time; the sender must be an AnimalModelComponent.
	/// </summary>
	void Segment_HealthChanging(object sender, ValueChangingEventArgs<float> args)
	{
		float damageDone = args.Value - ((AnimalModelComponent) sender).Health;
		args.Value = ((AnimalModelComponent) sender).MaxHealth * 0.5f;

		Health += damageDone;

		// Only damage counts. The flag survives until UpdateIdling reads it, so a hit while coming
		// out of the hole ends the next idle at once.
		if (stopIdlingOnDamage && damageDone < 0f)
		{
			if (CurrentState == EvilEarthwormState.Idling
			    || CurrentState == EvilEarthwormState.ShowingOutOfHole)
			{
				IdlingInterrupted = true;
			}
		}

		if (damageDone < 0f)
		{
			// The sound is created once and then replayed only when not already playing, so rapid
			// hits do not stack copies.
			if (DamageReceivedSoundData == null)
			{
				SoundInfo soundInfo = new SoundInfo(damageReceivedSound);
				soundInfo.Position = SoundPosition;
				DamageReceivedSoundData = GameRoot.Instance.SoundManager.PlaySound(soundInfo);
			}

			if (!DamageReceivedSoundData.IsPlaying)
			{
				DamageReceivedSoundData.Play();
			}

			// Read by UpdateDescendingIntoGround to decide whether this round's attack is
			// prevented.
			if (CurrentState == EvilEarthwormState.Searching
			    || CurrentState == EvilEarthwormState.AscendingFromGround
			    || CurrentState == EvilEarthwormState.DescendingIntoGround)
			{
				damagedDuringSearching = true;
			}
		}
	}

	void SetSegmentsEnabled(bool enabled)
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

	/// <summary>
	/// Only counts while the state is Attacking. Searches upward from the hit transform for a
	/// character and accepts it only if it is alive and passes the targets predicate. The eat sound
	/// plays at the victim, status health is zeroed when the AI has a status, and the character is
	/// destroyed.
	/// </summary>
	void MouthCollisionEvents_CollisionEnter(object sender, CollisionEnterEventArgs args)
	{
		if (CurrentState != EvilEarthwormState.Attacking)
		{
			return;
		}

		ICharacterComponent characterComponent = ObjectUtils.FindComponentUp<ICharacterComponent>(args.CollisionInfo.Transform);

		if (characterComponent != null && characterComponent.Character != null)
		{
			ICharacter character = characterComponent.Character;

			if (!character.IsDestroyed)
			{
				if (targets.Result(character))
				{
					EatSoundInfo.Position = new Vector3Wrapper(character.Position);
					GameRoot.Instance.SoundManager.PlaySound(EatSoundInfo);

					IStatusAI statusAI = character.AgentAI as IStatusAI;

					if (statusAI != null)
					{
						statusAI.HealthStatus.Health = 0;
					}

					character.Destroy();
				}
			}
		}
	}

    void Update()
    {
		// A zero step, such as when paused, skips everything, including the CurrentTime advance.
		if(Time.deltaTime == 0)
		{
			return;
		}

		float dTime = Time.deltaTime;
		CurrentTime += dTime;
		// Recomputed every frame so idle length follows the curve as CurrentTime grows, unless
		// SetIdleTime has overridden it.
		if (!idleTimeOverridden)
		{
			IdleInterval.IntervalValue = idleDuration.Evaluate(CurrentTime) * CurrentDifficultyLevelData.idleDurationRatio;
		}

		float totalSlowValue = 0f;
		int numSlowEffects = 0;
		float totalHasteValue = 0f;
		int numHasteEffects = 0;

		foreach(ICharacter character in CharacterSegments)
		{
			if(character.CharacterModel.IsSlowed.Value)
			{
				++numSlowEffects;
				totalSlowValue += character.CharacterModel.SlowValue;
			}

			if(character.CharacterModel.IsHasted.Value)
			{
				++numHasteEffects;
				totalHasteValue += character.CharacterModel.HasteValue;
			}
		}

		// Totals are averaged over all segments, not just affected ones. With 4 segments, two
		// slowed by 0.4 and one hasted by 0.2, the speed is 1 + 0.2/4 - 0.8/4 = 0.85. Counts above
		// 0 imply at least one segment, so the division never sees zero; the base clip is left
		// out.
		int numSegments = CharacterSegments.Length;
		float newAnimationSpeed = 1 + (numHasteEffects > 0 ? (totalHasteValue / numSegments) : 0) -
		                               (numSlowEffects > 0 ? (totalSlowValue / numSegments) : 0);

		if(CurrentAnimationsSpeed != newAnimationSpeed)
		{
			CurrentAnimationsSpeed = newAnimationSpeed;

			OutofCaveAnimState.speed = newAnimationSpeed;
			IdleAnimState.speed = newAnimationSpeed;
			IntoCaveAnimState.speed = newAnimationSpeed;
			AscendFromGroundAnimState.speed = newAnimationSpeed;
			LookAroundAnimState.speed = newAnimationSpeed;
			DescendIntoGroundAnimState.speed = newAnimationSpeed;
			AttackAnimState.speed = newAnimationSpeed;
		}

		switch(CurrentState)
		{
			case EvilEarthwormState.ShowingOutOfHole:
				UpdateShowingOutOfHole(dTime);
				break;

			case EvilEarthwormState.Death:
				UpdateDeath(dTime);
				break;

			case EvilEarthwormState.Idling:
				UpdateIdling(dTime);
				break;

			case EvilEarthwormState.HidingIntoHole:
				UpdateHidingIntoHole(dTime);
				break;

			case EvilEarthwormState.AscendingFromGround:
				UpdateAscendingFromGround(dTime);
				break;

			case EvilEarthwormState.Searching:
				UpdateSearching(dTime);
				break;

			case EvilEarthwormState.DescendingIntoGround:
				UpdateDescendingIntoGround(dTime);
				break;

			case EvilEarthwormState.Attacking:
				UpdateAttacking(dTime);
				break;
		}
    }

	/// <summary>
	/// On the first frame its clip is not enabled, so it raises ShowingOutOfHole, re-enables
	/// segments, and restarts the clip. Sample applies the pose at once, and the model is reset to
	/// its local origin, undoing any surfacing position.
	/// </summary>
	void UpdateShowingOutOfHole(float dTime)
	{
		if (!OutofCaveAnimState.enabled)
		{
			if (ShowingOutOfHole != null) ShowingOutOfHole(this, EventArgs.Empty);

			SetSegmentsEnabled(true);
			EvilEarthwormAnimation.Play(OutofCaveAnimState.name);
			EvilEarthwormAnimation.Sample();
			evilEarthwormModel.localPosition = Vector3.zero;
			evilEarthwormModel.localRotation = Quaternion.identity;
		}

		// This is also where a dead worm coming back from hiding or hunting is routed to Death.
		if (OutofCaveAnimState.normalizedTime >= 1f)
		{
			if (IsDead)
			{
				CurrentState = EvilEarthwormState.Death;
			}
			else
			{
				CurrentState = EvilEarthwormState.Idling;
			}
		}
	}

	/// <summary>
	/// Spawns the death prefab at the model's pose, activates the death objects, and destroys the
	/// worm; all of this happens only when deathPrefab is set.
	/// </summary>
	void UpdateDeath(float dTime)
	{
		if (deathPrefab != null)
		{
			Instantiate(deathPrefab, evilEarthwormModel.position, evilEarthwormModel.rotation);
			activateOnDeath.Activate();
			Destroy();
		}
	}

	/// <summary>
	/// Cross-fades into the looping idle over one second. Death is checked before the idle timer,
	/// so a dead worm never starts hiding.
	/// </summary>
	void UpdateIdling(float dTime)
	{
		if (!IdleAnimState.enabled)
		{
			SetSegmentsEnabled(true);
			EvilEarthwormAnimation.CrossFade(IdleAnimState.name, 1.0f);
			EvilEarthwormAnimation.Sample();
			evilEarthwormModel.localPosition = Vector3.zero;
			evilEarthwormModel.localRotation = Quaternion.identity;
		}

		if (IsDead)
		{
			CurrentState = EvilEarthwormState.Death;
			return;
		}

		// Ending an idle clears the SetIdleTime override so the next idle follows the curve again,
		// and resets the prevented-attack count.
		if (IdlingInterrupted || IdleInterval.Update(dTime) > 0)
		{
			IdlingInterrupted = false;
			idleTimeOverridden = false;
			CurrentState = EvilEarthwormState.HidingIntoHole;
			CurrentPreventedAttacksAfterIdling = 0;
		}
	}

	/// <summary>
	/// After the clip ends, the shared underground interval runs with segments disabled, so the
	/// hidden worm cannot be hit. A dead worm goes back to ShowingOutOfHole, which then hands over
	/// to Death.
	/// </summary>
	void UpdateHidingIntoHole(float dTime)
	{
		if (!IntoCaveAnimState.enabled)
		{
			SetSegmentsEnabled(true);
			EvilEarthwormAnimation.CrossFade(IntoCaveAnimState.name, 1.0f);
			EvilEarthwormAnimation.Sample();
			evilEarthwormModel.localPosition = Vector3.zero;
			evilEarthwormModel.localRotation = Quaternion.identity;
		}

		if (IntoCaveAnimState.normalizedTime >= 1f)
		{
			if (IsDead)
			{
				CurrentState = EvilEarthwormState.ShowingOutOfHole;
				return;
			}

			if (UndergroundMovementInterval.Update(dTime) > 0)
			{
				CurrentState = EvilEarthwormState.AscendingFromGround;
			}
			else
			{
				SetSegmentsEnabled(false);
			}
		}
	}

	/// <summary>
	/// Cleared when surfacing starts and again after each descending decision, so it only covers
	/// one search round.
	/// </summary>
	bool damagedDuringSearching = false;
	/// <summary>
	/// On entry it picks a random searching cell and finds no cell means back to the cave. If the
	/// cell center cannot be resolved, the clip stays unstarted and the next frame tries another
	/// cell. The model is moved to the center with a random whole-degree yaw, and the emerging
	/// effect and sound play there.
	/// </summary>
	void UpdateAscendingFromGround(float dTime)
	{
		if (!AscendFromGroundAnimState.enabled)
		{
			damagedDuringSearching = false;
			SetSegmentsEnabled(true);

			Cell cell;
			if (GetSearchingCell(out cell))
			{
				Vector3 cellCenterPoint;
				if (GameRoot.Instance.TerrainGrid.GetCellCenterPoint(cell, out cellCenterPoint))
				{
					EvilEarthwormAnimation.Play(AscendFromGroundAnimState.name);
					EvilEarthwormAnimation.Sample();

					CurrentSearchingPosition = cellCenterPoint;

					evilEarthwormModel.position = cellCenterPoint;
					evilEarthwormModel.rotation = Quaternion.AngleAxis(Random.Range(0, 360), Vector3.up);
					
					if(emergingEffectPrefab != null)
					{
						Instantiate(emergingEffectPrefab, cellCenterPoint, Quaternion.identity);
					}

					AscendingFromGroundSoundInfo.Position = SoundPosition;
					GameRoot.Instance.SoundManager.PlaySound(AscendingFromGroundSoundInfo);
				}
			}
			else
			{
				CurrentState = EvilEarthwormState.ShowingOutOfHole;
				return;
			}
		}

		if (AscendFromGroundAnimState.enabled)
		{
			if (RefreshFearInterval.Update(dTime) > 0)
			{
				// Fear.
			}
		}

		if (AscendFromGroundAnimState.normalizedTime >= 1f)
		{
			// The result may be null; Searching can still fill it in.
			TargetCharacter = FindCloserPossibleTargetCharacterInSearchingRange(eyeTransform.position, searchingRange);
			CurrentState = EvilEarthwormState.Searching;
		}
	}

	/// <summary>
	/// Cross-fades into look-around. When the clip ends it searches again, keeping the earlier
	/// target if this search finds nobody, and then descends.
	/// </summary>
	void UpdateSearching(float dTime)
	{
		if (!LookAroundAnimState.enabled)
		{
			SetSegmentsEnabled(true);
			EvilEarthwormAnimation.CrossFade(LookAroundAnimState.name, 1.0f);
		}

		if (LookAroundAnimState.enabled)
		{
			if (RefreshFearInterval.Update(dTime) > 0)
			{
				// Fear.
			}
		}

		if (LookAroundAnimState.normalizedTime >= 1f)
		{
			ICharacter foundCharacter = FindCloserPossibleTargetCharacterInSearchingRange(eyeTransform.position, searchingRange);
			if (foundCharacter != null)
			{
				TargetCharacter = foundCharacter;
			}
			CurrentState = EvilEarthwormState.DescendingIntoGround;
		}
	}

	/// <summary>
	/// After the clip ends, the underground interval runs with segments disabled before any
	/// decision is made.
	/// </summary>
	void UpdateDescendingIntoGround(float dTime)
	{
		if (!DescendIntoGroundAnimState.enabled)
		{
			SetSegmentsEnabled(true);
			EvilEarthwormAnimation.CrossFade(DescendIntoGroundAnimState.name, 1.0f);
		}

		if (DescendIntoGroundAnimState.normalizedTime >= 1f)
		{
			if (UndergroundMovementInterval.Update(dTime) > 0)
			{
				if (IsDead)
				{
					CurrentState = EvilEarthwormState.ShowingOutOfHole;
					return;
				}

				// Hit points were damaged while searching, delegate actions to next search.
				bool isAttackPrevented = damagePreventsAttacking && damagedDuringSearching;
				if (isAttackPrevented)
				{
					CurrentPreventedAttacksAfterIdling++;
				}

				if(!isAttackPrevented && TargetCharacter != null)
				{
					// Attack.
					CurrentState = EvilEarthwormState.Attacking;
				}
				// Too many attacks prevented (requires idlAfterAttacksPrevented). Return to cave.
				else if(idleAfterAttacksPrevented && CurrentPreventedAttacksAfterIdling >= idleAfterAttacksPreventedCount)
				{
					CurrentState = EvilEarthwormState.ShowingOutOfHole;
				}
				// Prey not found. Check chance to return to cave.
				else if(Random.value <= whenNoPrayFoundBackToCavePropability)
				{
					CurrentState = EvilEarthwormState.ShowingOutOfHole;
				}
				// No prey found. Search again.
				else
				{
					CurrentState = EvilEarthwormState.AscendingFromGround;
				}

				damagedDuringSearching = false;
			}
			else
			{
				SetSegmentsEnabled(false);
			}
		}
	}

	/// <summary>
	/// On entry the target must still exist, be alive and be enabled, or the worm returns to the
	/// cave. A target outside the zone sends it back to searching elsewhere.
	/// </summary>
	void UpdateAttacking(float dTime)
	{
		if (!AttackAnimState.enabled)
		{
			SetSegmentsEnabled(true);

			// Make sure it still exists.
			if(TargetCharacter == null || TargetCharacter.IsDestroyed || !TargetCharacter.Enabled)
			{
				CurrentState = EvilEarthwormState.ShowingOutOfHole;
				return;
			}

			// Look at target and fix into walkable position.
			Vector3 currentAttackingPosition = TargetCharacter.Position;
			CurrentAttackingPosition = currentAttackingPosition;

			if(zone != null && zone.Zone != null && !zone.Zone.IsInside(CurrentAttackingPosition))
			{
				CurrentState = EvilEarthwormState.AscendingFromGround;
				return;
			}

			// The spot counts as not walkable when the point is off the terrain grid or its cell
			// fails the attacking mask.
			bool currentAttackingPositionIsWalkable = true;
			CellF targetAttackingCell;
			if(!GameRoot.Instance.TerrainGrid.GetCellFAtPoint(currentAttackingPosition, out targetAttackingCell))
			{
				currentAttackingPositionIsWalkable = false;
			}

			if(!GameRoot.Instance.MovementGrid.IsWalkable((Cell) targetAttackingCell, (uint) attackingCellsMask.tagsChange))
			{
				currentAttackingPositionIsWalkable = false;
			}
			
			// Play attack.
			EvilEarthwormAnimation.Play(AttackAnimState.name);

			// If no walkable spot was found, don't animate.
			if(!currentAttackingPositionIsWalkable)
			{
				// Jumping to the end skips the strike animation, so the end condition below fires
				// at once.
				AttackAnimState.normalizedTime = 1.0f;
			}

			EvilEarthwormAnimation.Sample();

			if(currentAttackingPositionIsWalkable)
			{
				// Snaps to a position inside the target cell and faces along the horizontal line
				// from the search spot. If both spots coincide, the direction is zero and the
				// current rotation is kept.
				GameRoot.Instance.TerrainGrid.GetApproximatedPositionInCell(targetAttackingCell, out currentAttackingPosition);

				evilEarthwormModel.position = currentAttackingPosition;
				Vector3 direction = Vector3.Scale(new Vector3(1f, 0f, 1f), (currentAttackingPosition - CurrentSearchingPosition));
				Quaternion rotation = direction != Vector3.zero ? Quaternion.FromToRotation(Vector3.forward, direction) : evilEarthwormModel.rotation;
				evilEarthwormModel.rotation = rotation;

				if(attackingEffectPrefab != null)
				{
					Instantiate(attackingEffectPrefab, currentAttackingPosition, rotation);
				}
			}
		}

		if (AttackAnimState.enabled && AttackAnimState.normalizedTime < 1.0f)
		{
			if (RefreshFearInterval.Update(dTime) > 0)
			{
				// Fear.
			}
		}

		// End condition.
		if (AttackAnimState.normalizedTime >= 1f)
		{
			if (UndergroundMovementInterval.Update(dTime) > 0)
			{
				CurrentState = EvilEarthwormState.ShowingOutOfHole;
			}
			else
			{
				SetSegmentsEnabled(false);
			}
		}
	}

	/// <summary>
	/// Without a zone, the mask and 100 are passed to MovementUtils.GetRandomCell. With a zone, up
	/// to 100 random zone points are tried and the first walkable one wins. Failure returns false
	/// with cell (0, 0).
	/// </summary>
	bool GetSearchingCell(out Cell cell)
	{
		if (zone == null || zone.Zone == null)
		{
			return MovementUtils.GetRandomCell((uint) searchingCellsMask.tagsChange, 100, out cell);
		}
		else 
		{
			for (int i = 0; i < 100; ++i)
			{
				Vector3 randomPoint = zone.Zone.GetRandomPoint();

				if (GameRoot.Instance.GridSystem.IsWalkable(randomPoint, (uint) searchingCellsMask.tagsChange))
				{
					cell = GameRoot.Instance.TerrainGrid.GetCellAtPointUnsafe(randomPoint);
					return true;
				}
			}

			cell = new Cell(0, 0);

			return false;
		}
	}

	/// <summary>
	/// Candidates must be enabled, pass targets, lie within range (a squared compare, so range 10
	/// means sqrMagnitude &lt;= 100), and lie inside the zone if one is set. They also need an
	/// unblocked ray from the point to their body center when sightCanBeOccluded is true.
	/// </summary>
	ICharacter FindCloserPossibleTargetCharacterInSearchingRange(Vector3 point, float range)
	{
		float sqrRange = range * range;

		List<ICharacter> charactersWithinRange = GameRoot.Instance.ObjectsManager.CharactersManager.GetCharacters(
			character =>
		{
			if (character.Enabled && targets.Result(character))
			{
				if ((point - character.Position).sqrMagnitude <= sqrRange)
				{
					if (zone != null && zone.Zone != null && !zone.Zone.IsInside(character.Position))
					{
						return false;
					}

					if (sightCanBeOccluded)
					{
						Vector3 directionToCharacter = character.BodyCenter - point;

						bool isSelfOccluded =
							Physics.Raycast(point, directionToCharacter.normalized, directionToCharacter.magnitude,
											SightOcclusionLayerMask.value);

						if (isSelfOccluded)
						{
							return false;
						}
					}

					return true;
				}
			}

			return false;
		});

		MovementGrid movementGrid = GameRoot.Instance.MovementGrid;
		TerrainGrid terrainGrid = GameRoot.Instance.TerrainGrid;
		// Filter out characters by walkability check.
		for (int i = charactersWithinRange.Count - 1; i >= 0; --i)
		{
			Cell cell;
			if (terrainGrid.GetCellAtPoint(charactersWithinRange[i].Position, out cell))
			{
				if (!movementGrid.IsWalkable(cell, (uint) attackingCellsMask.tagsChange))
				{
					charactersWithinRange.RemoveAt(i);
				}
			}
			else
			{
				charactersWithinRange.RemoveAt(i);
			}
		}

		if (charactersWithinRange.Count == 0)
		{
			return null;
		}
		// Returns a uniformly random survivor, not the nearest; the int overload of Random.Range
		// excludes Count.
		return charactersWithinRange[Random.Range(0, charactersWithinRange.Count)];
	}

	bool idleTimeOverridden = false;
	/// <summary>
	/// Holds until the current idle ends, since Update stops recomputing the interval and
	/// UpdateIdling clears the flag.
	/// </summary>
	public void SetIdleTime(float idleTime)
	{
		IdleInterval.IntervalValue = idleTime;
		idleTimeOverridden = true;
	}

	/// <summary>
	/// Unregisters the selection listener, destroys the damage sound if it still exists, and
	/// removes the whole GameObject.
	/// </summary>
	protected override void OnDestroyInDestroyable()
	{
		base.OnDestroyInDestroyable();

		Messenger.RemoveListener<ValueChangedMessage<GameObject>>(MessangerMessage.SelectedObjectChanged, SelectedObject_Changed);

		if (DamageReceivedSoundData != null && !DamageReceivedSoundData.IsDestroyed)
		{
			DamageReceivedSoundData.Destroy();
		}

		Destroy(gameObject);
	}
}
