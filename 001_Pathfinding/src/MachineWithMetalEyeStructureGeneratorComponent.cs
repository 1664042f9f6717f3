/*
 * Runs a machine whose eye tracks characters and, while not broken, periodically casts on the
 * tracked character: it applies haste and replenishes stamina and health. A bool value object
 * holds the broken state, and each change toggles tracking, the beam, the particles and the work
 * sound; a repair also activates activateOnRepair. Start creates the cast interval and registers
 * the machine as a dezintegrate spell target, which repairs it. It then prepares the looping work
 * sound in a stopped state and applies initialyBroken. Each FixedUpdate arms a cast when the
 * interval elapses. The cast fires when the character is in front of the eye and close to its
 * forward line. FixedUpdate also stretches the beam to the character and starts or stops the
 * sound.
 */
using UnityEngine;

public class MachineWithMetalEyeStructureGeneratorComponent : StructureGeneratorComponent
{
	/// <summary>
	/// Largest allowed distance between the eye's forward line and the character's body center for
	/// a cast to fire.
	/// </summary>
	public float minDirectionToCharacterDistanceToCast = .1f;
	public LookAtCharactersInTriggerComponent lookAtCharacters;
	public float castIntervalTime = 1f;

	public LineRenderer beamRenderer;
	public Transform beamParticleTransform;

	public SoundInfoData workSound;
	public Transform soundPosition;

	public Transform brokenParticleTransform;
	public GameObjectsActivation activateOnRepair;
	public int staminaRegenPerCast = 1;
	public int healthRegenPerCast = 1;

	public bool hasteTargets = true;
	public float hasteDuration = 1f;

	public bool initialyBroken = true;
	public bool repairOnDezintegrate = true;

	ISoundData WorkSoundData { get; set; }
	Interval CastInterval { get; set; }
	IValueObject<bool> IsBroken { get; set; }

	void Awake()
	{
		// Starts not broken; Start calls UpdateState before assigning initialyBroken, so the
		// visuals match the current value before the configured state is applied.
		IsBroken = new ValueObject<bool>(null, false);
		IsBroken.ValueChanged += IsBroken_ValueChanged;
	}
	void IsBroken_ValueChanged(object sender, ValueChangedEventArgs<bool> e)
	{
		UpdateState();
		// Only a change to not broken, which is a repair, triggers activateOnRepair.
		if (!e.Value)
			activateOnRepair.Activate();
	}
	void UpdateState()
	{
		bool working = !IsBroken.Value;

		lookAtCharacters.trackObjects = working;

		// Broken particles emit only while broken, and beam particles only while working.
		if (brokenParticleTransform != null)
			ParticleUtils.SetEmmisionEnabled(brokenParticleTransform, !working, true);

		lookAtCharacters.trackObjects = working;
		beamRenderer.enabled = working;

		if (beamParticleTransform != null)
			ParticleUtils.SetEmmisionEnabled(beamParticleTransform, working, true);
		// The sound is only stopped here; starting it is left to FixedUpdate once a character is
		// tracked.
		if (!working && WorkSoundData != null)
			WorkSoundData.Stop();
	}
	void Start()
	{
		CastInterval = new Interval(castIntervalTime);

		// A dezintegrate spell hitting this object calls OnDezintegrate.
		DezintegrateSpellTargetComponent dsp = ObjectUtils.AddOrRetriveComponent<DezintegrateSpellTargetComponent>(this.gameObject);
		DezintegrateSpellTargetDelegated delegated = new DezintegrateSpellTargetDelegated(OnDezintegrate);
		dsp.DezintegrateTarget = delegated;

		if (soundPosition == null)
			soundPosition = transform;

		if (workSound.soundName != SoundName._none)
		{
			SoundInfo soundInfo = new SoundInfo(workSound, false);
			soundInfo.Loop = true;
			soundInfo.Position = new Vector3Transform(soundPosition);
			// Played and stopped at once so that a sound handle exists for FixedUpdate to Play and
			// Stop later; OnDestroy releases it.
			WorkSoundData = GameRoot.Instance.SoundManager.PlaySound(soundInfo);
			WorkSoundData.Stop();
		}

		UpdateState();
		IsBroken.Value = initialyBroken;
	}

	/// <summary>
	/// The damage value is not used; the machine is only repaired when repairOnDezintegrate is set.
	/// </summary>
	void OnDezintegrate(int damage)
	{
		if (repairOnDezintegrate)
			IsBroken.Value = false;
	}

	/// <summary>
	/// Once armed, this stays true until a cast succeeds, and the interval is not advanced in the
	/// meantime, so at most one cast is ever pending.
	/// </summary>
	bool ReadyToCast { get; set; }
	void FixedUpdate()
	{
		if (IsBroken.Value)
			return;

		float dt = Time.fixedDeltaTime;

		if (!ReadyToCast)
		{
			// A nonzero count of elapsed intervals is enough to arm the cast.
			int intervalCount = CastInterval.Update(dt);
			if (intervalCount != 0)
				ReadyToCast = true;
		}

		if (ReadyToCast && 
			lookAtCharacters.trackObjects && 
			lookAtCharacters.CurrentTrackedCharacter != null &&
			lookAtCharacters.CurrentTrackedCharacter.IsDestroyed == false &&
			lookAtCharacters.CurrentTrackedCharacter.Enabled)
		{
			Vector3 characterBodyCenter = lookAtCharacters.CurrentTrackedCharacter.BodyCenter;
			Vector3 eyeTransformPosition = lookAtCharacters.objectTransform.position;
			Vector3 eyeTransformForward = lookAtCharacters.objectTransform.forward;

			// A non-negative dot product means the body center is in front of the eye, or exactly
			// beside it.
			if (Vector3.Dot(eyeTransformForward, characterBodyCenter - eyeTransformPosition) >= 0)
			{
				// distance not taking into account mesurement along forward axis (the local z axis) but only the distance of the direction line to the target
				float distance = MathUtils.LinePointDistance(eyeTransformPosition, eyeTransformPosition + eyeTransformForward, characterBodyCenter);
				// Example: an eye at the origin facing +z and a body center at (0.05, 0, 2) give a
				// dot product of 2 and a distance of 0.05, which is at most 0.1, so the spell is
				// cast.
				if (distance <= minDirectionToCharacterDistanceToCast)
				{
					CastSpell(lookAtCharacters.CurrentTrackedCharacter);
					ReadyToCast = false;
				}
			}
		}

		// The beam and the sound follow any tracked character even while no cast is armed, but
		// none of this runs while broken because of the early return.
		if (lookAtCharacters.CurrentTrackedCharacter != null)
		{
			Vector3 characterBodyCenter = lookAtCharacters.CurrentTrackedCharacter.BodyCenter;
			Vector3 eyeTransformPosition = lookAtCharacters.objectTransform.position;
			Vector3 eyeTransformForward = lookAtCharacters.objectTransform.forward;
			float characterZ = Vector3.Dot(eyeTransformForward, characterBodyCenter - eyeTransformPosition);
			// The beam end is set to the character's depth along the eye's forward axis; a body
			// center 4 units ahead puts it at (0, 0, 4).
			beamRenderer.SetPosition(1, new Vector3(0, 0, characterZ));

			if (WorkSoundData != null && !WorkSoundData.IsPlaying)
			{
				WorkSoundData.Play();
			}
		}
		else
		{
			if (WorkSoundData != null && WorkSoundData.IsPlaying)
			{
				WorkSoundData.Stop();
			}
		}

		bool renderBeam = lookAtCharacters.CurrentTrackedCharacter != null;
		beamRenderer.enabled = renderBeam;
		if (beamParticleTransform != null)
		{
			ParticleUtils.SetEmmisionEnabled(beamParticleTransform, renderBeam, true);
		}
	}
	void CastSpell(ICharacter character)
	{
		if (hasteTargets)
		{
			// The haste strength comes from the Haste technology data, and its duration from
			// hasteDuration.
			TechnologyData hasteTechnologyData = GameRoot.Instance.TechnologyDataManager.GetTechnologyData(TechnologyName.Haste);
			HasteSpellData hasteData = new HasteSpellData(hasteTechnologyData);

			character.CharacterModel.AddHaste(hasteDuration, hasteData.HasteValue);
		}

		// Stamina and health are only replenished when the character's AI implements IStatusAI,
		// and amounts of zero or less are skipped.
		IStatusAI characterStatus = character.AgentAI as IStatusAI;
		if (characterStatus != null)
		{
			if (staminaRegenPerCast > 0)
				characterStatus.ReplenishStamina(staminaRegenPerCast);
			if (healthRegenPerCast > 0)
				characterStatus.ReplenishHealth(healthRegenPerCast);
		}
	}

	void OnDestroy()
	{
		if (WorkSoundData != null)
		{
			WorkSoundData.Destroy();
			WorkSoundData = null;
		}
	}
}
