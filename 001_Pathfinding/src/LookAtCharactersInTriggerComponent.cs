/*
 * Turns a transform toward characters standing in a trigger, within yaw and pitch limits. When
 * nothing valid is in view, it eases the transform back to its starting local rotation. Trigger
 * events fill a collider-to-character dictionary, and its change events copy the characters into a
 * list kept in entry order. A tracking mode then picks one character from those within the angle
 * limits and not occluded. The choice is refreshed on each dictionary change and on a timed
 * interval. The chosen point is smoothed into local Euler angles in Update, FixedUpdate or
 * LateUpdate, as configured.
 */
using System.Collections.Generic;
using UnityEngine;

public class LookAtCharactersInTriggerComponent : MonoBehaviour {

	#region Fields

	public Transform objectTransform;
	public Animation optionalObjectAnimation;

	/// <summary>
	/// Extra rotation of rotateObjectByLocalAngle degrees around this axis, taken in the aimed
	/// frame and applied after looking at the target.
	/// </summary>
	public Vector3 rotateObjectByLocalAxis = Vector3.zero;
	public float rotateObjectByLocalAngle;

	public float maxLPitch = 30f;
	public float minLPitch = -30f;
	public float maxLYaw = 30f;
	public float minLYaw = -30f;
	/// <summary>
	/// These multiply the smoothing time step: higher values reach the target rotation faster, the
	/// first while tracking and the second while returning to rest.
	/// </summary>
	public float rotationToTargetSpeedCoef = 5f;
	public float rotationToBaseSpeedCoef = 2f;
	public float trackingUpdateInterval = 1f;

	public bool trackObjects = true;
	public TriggerEventsComponent charactersSensingTriggerEvents;
	public CharacterPredicatesCollection targets;
	public Transform fallbackTrackedObject;
	public TrackingMode trackingMode;
	public UpdateMode updateMode;
	public LayerMask occlusionLayers;


	/// <summary>
	/// Per-axis angular velocity carried between SmoothDampAngle calls. Motion toward a target and
	/// motion back to rest share it.
	/// </summary>
	Vector3 localRotationChangeVelo = Vector3.zero;
	#endregion

	#region Properties

	private Vector3 BaseObjectLocalEulerRotation { get; set; }
	private Vector3 CurrentTargetLocalEulerRotation { get; set; }
	private ConsciousDictionary<Collider, ICharacter> CharactersInObservedRegionDict { get; set; }
	/// <summary>
	/// Characters in the order they entered, kept in step with the dictionary by its change events.
	/// Newest and Oldest modes read its ends.
	/// </summary>
	private List<ICharacter> CharactersInObservedRegionOrdered { get; set; }
	public int CharactersInObservedRegionCount { get { return CharactersInObservedRegionOrdered.Count; } }
	private Interval TrackedObjectUpdateInterval { get; set; }
	public ICharacter CurrentTrackedCharacter { get; set; }
	private float CurrentRotationSpeedCoef { get; set; }

	#endregion

	#region UnityMethods

	private void Start() {
		CurrentRotationSpeedCoef = rotationToTargetSpeedCoef;
		TrackedObjectUpdateInterval = new Interval(trackingUpdateInterval);
		// A random starting time spreads the first refresh over one interval, so instances do not
		// all re-evaluate on the same frame.
		TrackedObjectUpdateInterval.CurrentTimeLeft = Random.value * trackingUpdateInterval;

		CharactersInObservedRegionDict = new ConsciousDictionary<Collider, ICharacter>();
		CharactersInObservedRegionDict.DictionaryChanged += CharactersInObservedRegionDict_DictionaryChanged;

		CharactersInObservedRegionOrdered = new List<ICharacter>();

		// The rest rotation is captured once. The object returns to it when no target is valid or
		// the target leaves the angle limits.
		BaseObjectLocalEulerRotation = objectTransform.localEulerAngles;

		if (charactersSensingTriggerEvents == null) {
			throw new System.NullReferenceException("triggerEvents");
		}
		charactersSensingTriggerEvents.TriggerEnter += TriggerEvents_TriggerEnter;
		charactersSensingTriggerEvents.TriggerExit += TriggerEvents_TriggerExit;

		AddMixingTransformsToAnimations();
	}

	/// <summary>
	/// Every transform under the animation except objectTransform is added as a mixing transform,
	/// without recursion. The animation then leaves the aimed transform to this component.
	/// </summary>
	private void AddMixingTransformsToAnimations() {

		if (optionalObjectAnimation != null) {
			var optionalObjectAnimationTransform = optionalObjectAnimation.transform;

			foreach (AnimationState state in optionalObjectAnimation) {
				var objectTransforms = ObjectUtils.FindComponentsDown<Transform>(optionalObjectAnimationTransform);
				objectTransforms.Remove(objectTransform);

				foreach (var t in objectTransforms) {
					state.AddMixingTransform(t, false);
				}
			}
		}
	}

	/// <summary>
	/// A character touching the trigger with several colliders is added once per collider, so it
	/// appears in the list, and is subscribed, once per entry.
	/// </summary>
	private void CharactersInObservedRegionDict_DictionaryChanged(object sender, DictionaryChangedEventArgs<Collider, ICharacter> e) {
		var character = e.Item;

		switch (e.DictionaryChangeType) {
			case DictionaryChangeType.Added:
				CharactersInObservedRegionOrdered.Add(character);
				character.Destroyed += Character_Destroyed;
				break;
			case DictionaryChangeType.Removed:
				CharactersInObservedRegionOrdered.Remove(character);
				character.Destroyed -= Character_Destroyed;
				break;
		}
		// The tracked character is re-picked on every add or remove, not only on the timed
		// interval.
		UpdateCurrentTrackedCharacter();
	}

	private void Character_Destroyed(object sender, System.EventArgs e) {
		// Removes every collider entry that points at the destroyed character.
		CharactersInObservedRegionDict.RemoveAll(x => x.Value == sender as ICharacter);
	}

	private void TriggerEvents_TriggerEnter(object sender, TriggerEnterEventArgs e) {
		// The search goes upward from the collider, so child colliders of a character resolve to
		// it. The target predicates must accept the character.
		var characterRoot = ObjectUtils.FindComponentUp<ICharacterComponent>(e.Other.transform);

		if (characterRoot != null && characterRoot.Character != null && targets.Result(characterRoot.Character)) {
			CharactersInObservedRegionDict.Add(e.Other, characterRoot.Character);
		}
	}

	private void TriggerEvents_TriggerExit(object sender, TriggerExitEventArgs e) {
		CharactersInObservedRegionDict.Remove(e.Other);
	}

	private void UpdateCurrentTrackedCharacter() {
		CurrentTrackedCharacter = GetCharacterToTrack();
	}

	private void Update() {

		// A zero delta time, as with a paused time scale, skips the update. FixedUpdate has no
		// such check.
		if (Time.deltaTime == 0f) {
			return;
		}

		if (updateMode == UpdateMode.Update) {
			UpdateRotation(Time.deltaTime);
		}
	}

	private void FixedUpdate() {

		if (updateMode == UpdateMode.FixedUpdate) {
			UpdateRotation(Time.fixedDeltaTime);
		}
	}

	private void LateUpdate() {
		if (Time.deltaTime == 0f) {
			return;
		}

		if (updateMode == UpdateMode.LateUpdate) {
			UpdateRotation(Time.deltaTime);
		}
	}

	private void UpdateRotation(float dTime) {

		// A positive result from the interval triggers a periodic re-pick. This catches characters
		// that moved into or out of range without any trigger event.
		if (TrackedObjectUpdateInterval.Update(dTime) > 0) {
			CurrentTrackedCharacter = GetCharacterToTrack();
		}

		// A live, enabled character comes first; otherwise the fallback transform is aimed at.
		// With neither, or with tracking off, the object returns to rest.
		if (trackObjects && ((CurrentTrackedCharacter != null && !CurrentTrackedCharacter.IsDestroyed && CurrentTrackedCharacter.Enabled ) || fallbackTrackedObject != null)) {
			Vector3 targetVector;

			if (CurrentTrackedCharacter != null && !CurrentTrackedCharacter.IsDestroyed && CurrentTrackedCharacter.Enabled) {
				targetVector = CurrentTrackedCharacter.BodyCenter;

			} else {
				targetVector = fallbackTrackedObject.transform.position;

			}

			bool notInRange;
			CurrentTargetLocalEulerRotation = CalculateTargetLocalEulerRotation(targetVector, out notInRange);

			// A target outside the yaw or pitch limits is not followed to the edge of the clamp.
			// Instead the object returns to rest at the return speed.
			if (notInRange) {
				CurrentRotationSpeedCoef = rotationToBaseSpeedCoef;
				CurrentTargetLocalEulerRotation = BaseObjectLocalEulerRotation;
			} else {
				CurrentRotationSpeedCoef = rotationToTargetSpeedCoef;
			}
			
		} else {
			CurrentTargetLocalEulerRotation = BaseObjectLocalEulerRotation;
			CurrentRotationSpeedCoef = rotationToBaseSpeedCoef;
		}

		var crtLocalEuler = objectTransform.localEulerAngles;
		// A smooth time of 1 with the step scaled by the coefficient behaves like a smooth time of
		// about 1 / coefficient seconds. For example, that is 0.2 s toward a target at coefficient
		// 5 and 0.5 s back to rest at coefficient 2.
		crtLocalEuler.x = Mathf.SmoothDampAngle(crtLocalEuler.x, CurrentTargetLocalEulerRotation.x, ref localRotationChangeVelo.x, 1, float.MaxValue, dTime * CurrentRotationSpeedCoef);
		crtLocalEuler.y = Mathf.SmoothDampAngle(crtLocalEuler.y, CurrentTargetLocalEulerRotation.y, ref localRotationChangeVelo.y, 1, float.MaxValue, dTime * CurrentRotationSpeedCoef);
		crtLocalEuler.z = Mathf.SmoothDampAngle(crtLocalEuler.z, CurrentTargetLocalEulerRotation.z, ref localRotationChangeVelo.z, 1, float.MaxValue, dTime * CurrentRotationSpeedCoef);

		objectTransform.localEulerAngles = crtLocalEuler;
	}

	private Vector3 CalculateTargetLocalEulerRotation(Vector3 targetPoint, out bool notInRange) {

		Vector3 directionToTarget = targetPoint - objectTransform.position;
		Quaternion localRot = objectTransform.localRotation;

		// Local rotation is set to identity for a moment, so worldToLocalMatrix describes the rest
		// frame without the current aim and the new angles do not stack on the old ones. It is
		// restored right after.
		objectTransform.localRotation = Quaternion.identity;
		// Casting to Vector4 gives w = 0, so the matrix rotates and scales the direction without
		// moving it.
		var localNormalizedTargetDirection = (Vector3)(objectTransform.worldToLocalMatrix * (Vector4)directionToTarget).normalized;
		objectTransform.localRotation = localRot;
		Quaternion localTargetRotation = Quaternion.LookRotation(localNormalizedTargetDirection, Vector3.up);
		// The extra axis is first rotated into the aimed frame, and then the angle is applied on
		// top of the look rotation.
		localTargetRotation = Quaternion.AngleAxis(rotateObjectByLocalAngle, localTargetRotation * rotateObjectByLocalAxis) * localTargetRotation;
		// eulerAngles returns values from 0 to 360 degrees, so a yaw of -10 reads as 350.
		// ClampAngle receives it together with signed limits such as -30 to 30.
		var localTargetEulerRotation = localTargetRotation.eulerAngles;

		var clampedLocalTargetEulerRotation = localTargetEulerRotation;
		bool yAngleOutOfRage;
		// Only yaw and pitch are limited; roll passes through unchanged.
		clampedLocalTargetEulerRotation.y = MathUtils.ClampAngle(clampedLocalTargetEulerRotation.y, minLYaw, maxLYaw, out yAngleOutOfRage);
		bool xAngleOutOfRage;
		clampedLocalTargetEulerRotation.x = MathUtils.ClampAngle(clampedLocalTargetEulerRotation.x, minLPitch, maxLPitch, out xAngleOutOfRage);

		notInRange = yAngleOutOfRage || xAngleOutOfRage;

		return clampedLocalTargetEulerRotation;
	}

	/// <summary>
	/// A point counts as in range when it lies within the angle limits and, if any occlusion layer
	/// is set, the ray from the object to it is not blocked.
	/// </summary>
	private bool IsPossitionInRange(Vector3 targetPoint) {
		bool notInRange;
		CalculateTargetLocalEulerRotation(targetPoint, out notInRange);
		if (!notInRange && occlusionLayers.value != 0) {
			notInRange = PhysicsUtils.IsRayOccluded(objectTransform.position, targetPoint, occlusionLayers);
		}

		return !notInRange;
	}

	private ICharacter GetCharacterToTrack() {
		ICharacter characterToLookAt = null;

		if (trackingMode == TrackingMode.None) {
			// With None, the choice is left to whoever sets CurrentTrackedCharacter, because this
			// method returns it unchanged.
			return CurrentTrackedCharacter;
		}

		// Filters the entry-ordered list down to characters that pass the range and occlusion
		// test.
		var charactersInRange = CharactersInObservedRegionOrdered.ToArray(x => IsPossitionInRange(x.BodyCenter));

		switch (trackingMode) {
			case TrackingMode.Closest:
				var objectPos = objectTransform.position;
				// Squared distances sort in the same order as distances, so no square root is
				// needed.
				characterToLookAt = charactersInRange.Min(x => (x.BodyCenter - objectPos).sqrMagnitude);
				break;
			case TrackingMode.Furthest:
				objectPos = objectTransform.position;
				characterToLookAt = charactersInRange.Max(x => (x.BodyCenter - objectPos).sqrMagnitude);
				break;
			case TrackingMode.Average:

				var posSum = Vector3.zero;
				foreach (var v in charactersInRange) {
					posSum += v.BodyCenter;
				}
				// Average picks the character nearest the mean position of those in range. For
				// example, characters at x = 0, 2 and 10 average to 4, so the one at 2 is chosen.
				posSum /= charactersInRange.Length;
				characterToLookAt = charactersInRange.Min(x => (x.BodyCenter - posSum).sqrMagnitude);
				break;
			case TrackingMode.Newest:
				// Newest is the character that entered most recently and Oldest the earliest, both
				// counted only among characters currently in range.
				characterToLookAt = charactersInRange.Length > 0 ? charactersInRange.Last() : null;
				break;
			case TrackingMode.Oldest:
				characterToLookAt = charactersInRange.Length > 0 ? charactersInRange[0] : null;
				break;
			case TrackingMode.Random:
				// The integer overload of Random.Range excludes the upper bound, so any index from
				// 0 to Length - 1 can be picked.
				characterToLookAt = charactersInRange.Length > 0 ? charactersInRange[Random.Range(0, charactersInRange.Length)] : null;
				break;
		}

		return characterToLookAt;
	}

	#endregion

	public enum TrackingMode {
		None,
		Closest,
		Furthest,
		Average,
		Newest,
		Oldest,
		Random
	}

	public enum UpdateMode {
		Update,
		FixedUpdate,
		LateUpdate
	}
}
