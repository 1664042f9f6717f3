/*
 * Drives a flying creature that cannot lose health, using a state machine advanced once per
 * physics step: FixedUpdate steps one long-lived iterator from GetAICycle, which steps whichever
 * sub-iterator (Wander, GoTo, Chase, Recovering) matches CurrentAIState and sets it to null to
 * restart it. Character_HealthChanging pins health at the maximum and turns the lost amount into
 * PendingRecoveryTime, which forces the Recovering state. Remembered prey inside the fly region
 * that pass targets and still have a soul are chased. A successful attack marks the prey's
 * SoulData as soulless, attaches a captured-soul object and sends the shade to
 * CapturedSoulsDestination, notifying GoodBadStatue.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;


public class ShadeComponent : MonoBehaviour
{
	/// <summary>
	/// States handled by the switch in GetAICycle; Wander is the initial state set in Start.
	/// </summary>
	public enum AIState {
		_none,

		Wander,
		RetrieveCapturedSoul,
		ChaseCharacter,
		Recovering
	}

	/// <summary>
	/// Stored on characters as associated data keyed by this type; HasSoul false marks a character
	/// whose soul was taken, and a missing entry counts as still having a soul.
	/// </summary>
	public class SoulData
	{
		public bool HasSoul { get; set; }
	}

	// Predicates
	public CharacterPredicatesCollection targets;

	// Characters
	// Services
	// Prefabs
	public GameObject capturedSoulPrefab;

	// Positions and directions
	public Transform capturedSoulPosition;

	// Parameters
	public IZoneComponent flyZone;

	public float fallbackFlyAreaRadius = 10.0F;
	/// <summary>
	/// Squared so region checks can compare against sqrMagnitude without a square root; e.g. radius
	/// 10 gives 100.
	/// </summary>
	private float SqrFallbackFlyAreaRadius
	{
		get { return this.fallbackFlyAreaRadius * this.fallbackFlyAreaRadius; }
	}

	/// <summary>
	/// Seconds of recovery added per point of health lost; 0.1 turns a 20-point hit into 2 seconds.
	/// </summary>
	public float recoveryTimePerDamage = 0.1F;

	// Variables
	public IVector3 FallbackFlyAreaCenter { get; set; }

	public IVector3 CapturedSoulsDestination { get; set; }

	public GoodBadStatueComponent GoodBadStatue { get; set; }

	private GameObject CurrentCapturedSoul { get; set; }

	private ICharacter Character { get; set; }

	private AIState CurrentAIState { get; set; }

	// Movement
	private float CurrentDTime { get; set; }
	/// <summary>
	/// A shared target holder that the running Chase iterator reads every step; GetAICycle swaps
	/// its Character when a different prey is chosen.
	/// </summary>
	private Vector3Character TargetCharacterPosition { get; set; }

	/// <summary>
	/// Movement speed eased toward the model's MaxSpeed over about 0.5 s by SmoothDamp in
	/// GetAICycle; it starts at 0.
	/// </summary>
	private float CurrentMaxSpeed { get; set; }

	/// <summary>
	/// Recovery time still owed; any positive value forces the Recovering state, and Recovering
	/// counts it down.
	/// </summary>
	private float PendingRecoveryTime { get; set; }

	private IEnumerator AICycle { get; set; }

	// Methods
	private void Awake()
	{
		this.TargetCharacterPosition = new Vector3Character (null, true);
	}

	void Start()
	{
		// Defaults are filled in order: the fly area center falls back to the spawn position, then
		// the soul destination falls back to that center.
		if (this.FallbackFlyAreaCenter == null) {
			this.FallbackFlyAreaCenter = new Vector3Wrapper(this.transform.position);
		}
		if (this.CapturedSoulsDestination == null) {
			this.CapturedSoulsDestination = this.FallbackFlyAreaCenter;
		}

		if (this.capturedSoulPrefab == null) {
			throw new System.NullReferenceException("capturedSoulPrefab");
		}
		if (this.capturedSoulPosition == null) {
			throw new System.NullReferenceException("capturedSoulPosition");
		}

		var characterComponent = ObjectUtils.FindComponentDown<ICharacterComponent> (this.transform);
		if (characterComponent == null) {
			throw new System.NullReferenceException("characterComponent");
		}
		 

		this.Character = characterComponent.Character;
		// The handler can rewrite the proposed value before it is applied, which is how damage is
		// turned into recovery time.
		this.Character.CharacterModel.HealthChanging += this.Character_HealthChanging;

		this.CurrentAIState = AIState.Wander;
		// The agent gets an IdleBehavior while this component moves the transform itself.
		this.Character.AgentAI.Behavior = new IdleBehavior (this.Character.AgentAI, false, false);
	}

	private void Character_HealthChanging (object sender, ValueChangingEventArgs<float> e)
	{
		// e.Value is the proposed new health, so a negative difference is damage; e.g. health 100
		// and proposed 80 give loss -20, which adds 2 s at the default rate.
		var loss = e.Value - this.Character.CharacterModel.Health;
		if (loss < 0) {
			this.PendingRecoveryTime += -loss * this.recoveryTimePerDamage;
		}

		// abort setting the actual health
		e.Value = this.Character.CharacterModel.MaxHealth;
	}

	private bool HasSoul (ICharacter character)
	{
		object soul = null;
		if (!character.TryGetAssociatedData(typeof(ShadeComponent.SoulData), out soul)) {
			// if the soul data wasn't set, it can only be a player
			// so return true
			return true;
		}
		return (soul as ShadeComponent.SoulData).HasSoul;
	}

	private bool IsPointInsideAlloweRegion(Vector3 point)
	{
		if (this.flyZone != null) {
			// A configured zone takes precedence; without one, the fallback sphere around
			// FallbackFlyAreaCenter is used.
			return this.flyZone.Zone.IsInside(point);
		}
		return (this.FallbackFlyAreaCenter.Vector3 - point).sqrMagnitude <= this.SqrFallbackFlyAreaRadius;
	}
	
	void FixedUpdate ()
	{
		// Time.deltaTime read inside FixedUpdate returns the fixed step, so every iterator
		// advances by physics time.
		this.CurrentDTime = Time.deltaTime;

		if (this.AICycle == null) {
			// The cycle iterator is created lazily and kept; each MoveNext runs one pass of its
			// loop up to the yield.
			this.AICycle = this.GetAICycle ().GetEnumerator ();
		}
		this.AICycle.MoveNext();
	}

	private IEnumerable GetAICycle ()
	{
		IEnumerator wanderAI = null;
		IEnumerator gotoCenterAI = null;
		IEnumerator chaseTargetAI = null;
		IEnumerator recoveringAI = null;

		ChaseBehaviorState chaseBehaviorState = null;

		// SmoothDamp's velocity has to persist between frames, so it is kept as an iterator local.
		float maxSpeedSmoothingVelocity = 0.0F;

		while (true) {
			// update CurrentMaxSpeed for smoothing the velocity by time
			this.CurrentMaxSpeed = Mathf.SmoothDamp(this.CurrentMaxSpeed, this.Character.CharacterModel.MaxSpeed, ref maxSpeedSmoothingVelocity, 0.5F, float.MaxValue, this.CurrentDTime);


			var sensesAI = this.Character.AgentAI as ISensesAI;
			// A remembered threat with no recovery pending starts a minimal recovery of one
			// recoveryTimePerDamage, so the shade retreats even without taking damage.
			if (this.PendingRecoveryTime == 0.0F && sensesAI.ThreatsMemory.Count > 0) {
				this.PendingRecoveryTime = this.recoveryTimePerDamage;
			}

			// Recovery preempts wandering and chasing but not soul delivery: a shade carrying a
			// soul delivers it, returns to Wander, and switches to Recovering on the next pass.
			if (this.PendingRecoveryTime > 0.0F && this.CurrentAIState != AIState.RetrieveCapturedSoul) {
				this.CurrentAIState = AIState.Recovering;
			}
			else if (this.CurrentAIState == AIState.Wander ||
			         this.CurrentAIState == AIState.ChaseCharacter) {
				// Prey must be inside the fly region, enabled, pass the targets predicate and
				// still have a soul; the closest such remembered prey is chosen.
				var memoryAffaitAboutCharacter = sensesAI.PreysMemory.GetClosestCharacter(x => {
					return this.IsPointInsideAlloweRegion(x.Character.Position) &&
						x.Character.Enabled &&
							this.targets.Result(x.Character) &&
							this.HasSoul(x.Character);
				});

				if (memoryAffaitAboutCharacter != null) {
					this.CurrentAIState = AIState.ChaseCharacter;
					// Only a change of prey restarts Chase; the same prey keeps the running
					// iterator.
					if (this.TargetCharacterPosition.Character != memoryAffaitAboutCharacter.Character) {
						this.TargetCharacterPosition.Character = memoryAffaitAboutCharacter.Character;
						chaseTargetAI = null;
					}
				}
			}

			switch (this.CurrentAIState)
			{
			case AIState.Wander:
				if (wanderAI == null) {
					wanderAI = this.Wander().GetEnumerator();
				}
				if (!wanderAI.MoveNext()) {
					this.CurrentAIState = AIState.RetrieveCapturedSoul;
					wanderAI = null;
				}
				break;
				
			case AIState.RetrieveCapturedSoul:
				// If the destination becomes unavailable the delivery is dropped and any carried
				// soul stays attached.
				if (!this.CapturedSoulsDestination.IsAvailable) {
					this.CurrentAIState = AIState.Wander;
					gotoCenterAI = null;
					break;
				}
				if (gotoCenterAI == null) {
					// The destination position is read once when the trip starts; later moves of
					// the destination are not followed.
					gotoCenterAI = this.GoTo(this.CapturedSoulsDestination.Vector3).GetEnumerator();
				}
				if (!gotoCenterAI.MoveNext()) {
					if (this.CurrentCapturedSoul != null) {
						ObjectUtils.Destroy(this.CurrentCapturedSoul);
						this.CurrentCapturedSoul = null;

						if (this.GoodBadStatue != null) {
							this.GoodBadStatue.GenerateShade();
						}
					}
					this.CurrentAIState = AIState.Wander;
					gotoCenterAI = null;
				}
				break;

			case AIState.ChaseCharacter:
				if (chaseTargetAI == null) {
					// A fresh state object for each chase records why Chase stopped; only
					// soulCaptured is read below.
					chaseBehaviorState = new ChaseBehaviorState();
					this.Character.CharacterModel.MovementType = MovementType.Running;
					chaseTargetAI = this.Chase(this.TargetCharacterPosition, chaseBehaviorState).GetEnumerator();
				}
				if (!chaseTargetAI.MoveNext()) {
					this.Character.CharacterModel.MovementType = MovementType.Walking;

					// Running is set when a chase starts and set back to Walking whatever the
					// outcome.
					if (chaseBehaviorState.soulCaptured) {
						this.CurrentCapturedSoul = Instantiate(this.capturedSoulPrefab) as GameObject;
						this.CurrentCapturedSoul.transform.parent = this.capturedSoulPosition;
						this.CurrentCapturedSoul.transform.localPosition = Vector3.zero;
						this.CurrentCapturedSoul.transform.localRotation = Quaternion.identity;

						object soulData;
						// Creating the SoulData on first capture is what lets HasSoul report false
						// afterwards, so the captured character drops out of the prey filter.
						if (!this.TargetCharacterPosition.Character.TryGetAssociatedData(typeof(ShadeComponent.SoulData), out soulData)) {
							soulData = new ShadeComponent.SoulData();
							this.TargetCharacterPosition.Character.AddAssociatedData(typeof(ShadeComponent.SoulData), soulData);
						}
						(soulData as ShadeComponent.SoulData).HasSoul = false;

						if (this.GoodBadStatue != null) {
							this.GoodBadStatue.CaptureCharacter(this.TargetCharacterPosition.Character);
						}

						this.CurrentAIState = AIState.RetrieveCapturedSoul;
					}
					else {
						this.CurrentAIState = AIState.Wander;
					}
					chaseTargetAI = null;
				}
				break;

			case AIState.Recovering:
				// Without a destination the recovery is cancelled: the character is re-enabled and
				// the debt cleared, which also undoes a disable Recovering may already have
				// applied.
				if (!this.CapturedSoulsDestination.IsAvailable) {
					this.CurrentAIState = AIState.Wander;
					recoveringAI = null;
					this.Character.Enabled = true;
					
					this.PendingRecoveryTime = 0.0F;
					break;
				}
				if (recoveringAI == null) {
					recoveringAI = this.Recovering(this.CapturedSoulsDestination.Vector3).GetEnumerator();
				}
				if (!recoveringAI.MoveNext()) {
					this.CurrentAIState = AIState.Wander;
					recoveringAI = null;
					
					this.PendingRecoveryTime = 0.0F;
				}
				break;
			}


			yield return true;
		}
	}

	/// <summary>
	/// Exit reasons written by Chase; each run sets at most one flag and then ends.
	/// </summary>
	public class ChaseBehaviorState
	{
		public bool soulCaptured;
		public bool targetSoulles;
		public bool outOfRange;

		public bool targetUnavailable;
	}
	/// <summary>
	/// Each step checks the target, turns toward it by at most MaxAngularSpeed * dt degrees, then
	/// moves CurrentMaxSpeed * dt along the new forward; e.g. speed 5 with a 0.02 s step advances
	/// 0.1 units.
	/// </summary>
	private IEnumerable Chase (Vector3Character target, ChaseBehaviorState chaseBehaviorState)
	{
		while (true) {
			if (!target.IsAvailable) {
				chaseBehaviorState.targetUnavailable = true;
				yield break;
			}
			if (!this.HasSoul(target.Character)) {
				chaseBehaviorState.targetSoulles = true;
				yield break;
			}

			var startPosition = transform.position;
			var startDirection = transform.forward;
			// The target position is sampled before moving, and the attack and range checks below
			// use that sample.
			var targetPosition = target.Vector3;

			// locomotion
			var toTargetVect = targetPosition - startPosition;
			var toTargetDirection = toTargetVect.normalized;

			// turn
			var newRotation = Quaternion.LookRotation(toTargetDirection, Vector3.up);
			transform.rotation = Quaternion.RotateTowards(transform.rotation, newRotation, this.Character.CharacterModel.MaxAngularSpeed * this.CurrentDTime);
			
			// move
			this.transform.position = startPosition + this.transform.forward * this.CurrentMaxSpeed * this.CurrentDTime;

			// attack condition logic
			var attackAI = this.Character.AgentAI as IAttackAI;
			// Being within attack distance and angle counts as a capture: Attack is triggered and
			// the chase ends.
			if (attackAI.IsAttackPointInDistance(targetPosition) &&
			    attackAI.IsAttackPointInAngle(targetPosition)) {
				this.Character.CharacterModel.Attack();
				chaseBehaviorState.soulCaptured = true;
				yield break;
			}

			// if reach the max distance
			if (!this.IsPointInsideAlloweRegion(targetPosition)) {
				chaseBehaviorState.outOfRange = true;
				yield break;
			}

			yield return true;
		}
	}

	/// <summary>
	/// Wanders endlessly along a Catmull-Rom spline through random points; only the segment from
	/// points[1] to points[2] is traversed, and each finished segment shifts the window by one
	/// point.
	/// </summary>
	private IEnumerable Wander ()
	{
		var catmullRomPoints = new Vector3[4];
		if (this.flyZone != null) {
			for (var i = 0; i < catmullRomPoints.Length; ++i) {
				catmullRomPoints[i] = this.flyZone.Zone.GetRandomPoint();
			}
		}
		else {
			for (var i = 0; i < catmullRomPoints.Length; ++i) {
				catmullRomPoints[i] = this.GetRandomPointInFlyArea();
			}
		}

		// fix the first element to the current position
		catmullRomPoints[1] = transform.position;
		
		// keep forward movement first frame
		var velocity = Vector3.zero;

		// start thinking on where to go
		while (true) {
			// Segment time comes from its length at the model's MaxSpeed; e.g. 10 units at speed 5
			// gives 2 s, so k reaches 1 after 100 steps of 0.02 s.
			var timeToMove = (catmullRomPoints[2] - catmullRomPoints[1]).magnitude / this.Character.CharacterModel.MaxSpeed;
			float currentTime = 0.0F;
			
			while (true) {
				// k is computed before currentTime advances, so the first step samples the start
				// of the segment.
				var k = currentTime / timeToMove;

				// move along the catmull rom spline
				currentTime += this.CurrentDTime;
				var newPosition = MathUtils.CatmullRom(k, catmullRomPoints);
				// SmoothDamp caps the real move at CurrentMaxSpeed and eases toward the spline
				// point, so the shade trails the curve instead of snapping onto it.
				newPosition = Vector3.SmoothDamp(transform.position, newPosition, ref velocity, 1.0F, this.CurrentMaxSpeed, this.CurrentDTime);
				transform.position = newPosition;
				
				// look in the direction we are going to
				var catmullRomTangent = MathUtils.CatmullRomTangent(k, catmullRomPoints);
				// LookRotation needs a non-zero direction; a zero tangent keeps the current
				// rotation.
				if (catmullRomTangent != Vector3.zero) {
					var newRotation = Quaternion.LookRotation(catmullRomTangent, Vector3.up);
					transform.rotation = Quaternion.RotateTowards(transform.rotation, newRotation, this.Character.CharacterModel.MaxAngularSpeed * this.CurrentDTime);
				}

				if (k >= 1.0F) {
					// Drops the oldest control point and appends a new random one, so the next
					// segment starts where this one ended and the curve stays continuous.
					Array.Copy(catmullRomPoints, 1, catmullRomPoints, 0, 3);
					catmullRomPoints[3] = this.flyZone != null ? this.flyZone.Zone.GetRandomPoint () : this.GetRandomPointInFlyArea();
					yield return true;
					break;
				}
				
				yield return true;
			}
		}
	}

	/// <summary>
	/// Moves to destination along a single Catmull-Rom segment, then keeps easing until within
	/// TargetDistanceError.
	/// </summary>
	private IEnumerable GoTo (Vector3 destination)
	{
		var catmullRomPoints = new Vector3[4];

		// fix the first element to the current position
		var currentPosition = transform.position;
		var destinationVect = destination - currentPosition;
		// The point behind the start is a vector of length equal to the distance, pointing
		// backward from the current position.
		catmullRomPoints[0] = currentPosition - transform.forward * destinationVect.magnitude;
		catmullRomPoints[1] = currentPosition;
		catmullRomPoints[2] = destination;
		// The trailing point extends past the destination in the same direction, so the curve
		// arrives heading along the straight line from the start.
		catmullRomPoints[3] = destination + destinationVect;
		
		// keep forward movement first frame
		var velocity = Vector3.zero;

		// Squared tolerance, compared against sqrMagnitude below; e.g. an error of 0.5 gives 0.25.
		var sqrDistError = Mathf.Pow(this.Character.CharacterModel.TargetDistanceError, 2.0F);

		// The trip time uses the eased CurrentMaxSpeed at the moment the trip starts.
		var timeToMove = (catmullRomPoints[2] - catmullRomPoints[1]).magnitude / this.CurrentMaxSpeed;
		float currentTime = 0.0F;
			
		while (true) {
			currentTime += this.CurrentDTime;
			var k = currentTime / timeToMove;
			// Clamping at 1 keeps the spline target on the destination after the planned time
			// while SmoothDamp closes the remaining gap.
			if (k > 1.0F) {
				k = 1.0F;
			}
			
			// move along the catmull rom spline
			var newPosition = MathUtils.CatmullRom(k, catmullRomPoints);
			newPosition = Vector3.SmoothDamp(transform.position, newPosition, ref velocity, 1.0F, this.CurrentMaxSpeed, this.CurrentDTime);
			transform.position = newPosition;
			
			// look in the direction we are going to
			var catmullRomTangent = MathUtils.CatmullRomTangent(k, catmullRomPoints);
			if (catmullRomTangent != Vector3.zero) {
				var newRotation = Quaternion.LookRotation(catmullRomTangent, Vector3.up);
				transform.rotation = Quaternion.RotateTowards(transform.rotation, newRotation, this.Character.CharacterModel.MaxAngularSpeed * this.CurrentDTime);
			}

			// Completion depends only on distance, not on elapsed time.
			if ((destination - newPosition).sqrMagnitude < sqrDistError) {
				yield break;
			}
			
			yield return true;
		}
	}

	/// <summary>
	/// Travels to the place, disables the character until PendingRecoveryTime reaches zero, then
	/// re-enables it; anything added to PendingRecoveryTime meanwhile extends the wait.
	/// </summary>
	private IEnumerable Recovering (Vector3 recoveringPlace)
	{
		// go to recovering place
		var goToRecoveringPlace = this.GoTo (recoveringPlace).GetEnumerator();
		while (goToRecoveringPlace.MoveNext()) {
			yield return true;
		}
		
		// make unrecovered
		this.Character.Enabled = false;
		while (this.PendingRecoveryTime > 0.0F) {
			this.PendingRecoveryTime -= this.CurrentDTime;
			yield return true;
		}
		// The countdown usually ends slightly below zero, and the cycle compares against exactly
		// zero, so it is reset.
		this.PendingRecoveryTime = 0.0F;
		this.Character.Enabled = true;
		yield break;
	}

	private Vector3 GetRandomPointInFlyArea ()
	{
		// A uniform random point inside the fallback sphere.
		return this.FallbackFlyAreaCenter.Vector3 + UnityEngine.Random.insideUnitSphere * this.fallbackFlyAreaRadius;
	}

	/// <summary>
	/// Gizmo helper that draws the spline between points[1] and points[2], sampled in steps of 0.1
	/// and closed with a line to points[2].
	/// </summary>
	private void DisplayCatmullRomSpline (Vector3[] catmullRom)
	{
		Gizmos.color = Color.black;
		var lastPointInCatmullRom = Vector3.zero;
		int numberOfFixtures = 10;
		for (float i = 0; i < 1.0F; i += 1.0F / (float)numberOfFixtures) {
			Vector3 newPointInCatmullRom = MathUtils.CatmullRom (i, catmullRom);
			if (i == 0.0F) {
				lastPointInCatmullRom = newPointInCatmullRom;
			} else {
				Gizmos.DrawLine (lastPointInCatmullRom, newPointInCatmullRom);
				lastPointInCatmullRom = newPointInCatmullRom;
			}
		}
		Gizmos.DrawLine (lastPointInCatmullRom, catmullRom [2]);
	}
}
