/*
 * Steers a Rigidbody toward a destination and writes the outcome into
 * LocomotionData.LocomotionResult. Every call estimates velocity from the position change, pushes
 * toward the target velocity chosen on an earlier tick, brakes at rest near the goal and turns
 * toward the target angle. On UpdateInterval ticks it picks a new heading, from the destination,
 * nearby-collider separation or an escape point off unwalkable ground, and a speed from alignment
 * and distance.
 */
using UnityEngine;

public class Locomotion
{
	const float UPDATE_INTERVAL = 0.1f;
	const float CAN_MOVE_TIME = 0.1f;
	const float INVALID_POSITION_TIME = 1.0f;
	const float MOVE_CANCEL_SQRMAG = 0.2f;

	bool previousBodyPositionInvalid = true;
	Vector3 currentForce = Vector3.zero;
	Vector3 currentForceSpeed = Vector3.zero;
	float currentAngleSpeed = 0.0f;
	float currentCanMoveTime = CAN_MOVE_TIME;
	float currentSensingTime = 0.0f;
	Vector3 separationVect = Vector3.zero;
	Collider currentCollider = null;

	float integralSum = 0.0f;

	LocomotionResult locomotionResult;

	int averCount;
	float veloSum;

	public Locomotion(ILocomotionData locomotionData)
	{
		if (locomotionData == null)
			throw new System.ArgumentNullException("locomotionData");

		LocomotionData = locomotionData;
		UpdateInterval = new Interval(UPDATE_INTERVAL);
		// Random phase so separate instances do not all run steering on the same frame.
		UpdateInterval.CurrentTimeLeft = Random.value * UPDATE_INTERVAL;
	}

	public IVector3 CurrentDestination
	{
		get;
		protected set;
	}

	public IVector3 FinalDestination
	{
		get;
		protected set;
	}

	public ILocomotionData LocomotionData
	{
		get;
		set;
	}

	public bool enabled = true;
	public bool Enabled
	{
		get { return enabled; }
		set
		{
			if (enabled == value)
				return;
			enabled = value;
			OnEnabledChanged();
		}
	}

	void OnEnabledChanged()
	{
		// Makes the next update take the current position as the previous one, so the velocity
		// estimate restarts at zero instead of spanning the disabled period.
		previousBodyPositionInvalid = true;
	}

	Interval UpdateInterval
	{
		get;
		set;
	}


	bool targetAngleSet = false;
	float targetAngle = 0.0f;
	bool targetVelocitySet = false;
	float targetVelocityValue = 0.0f;

	bool SeparateFromThisBodyPredicate(Collider coll)
	{
		if (coll == currentCollider)
			return false;
		if (LocomotionData.SeparateFromBodyPredicate != null)
			return LocomotionData.SeparateFromBodyPredicate(coll);
		return true;
	}

	public void Update(float dTime)
	{
		LocomotionData.LocomotionResult = OnUpdateLocomotion(dTime);
	}

	Vector3 BodyPreviousPosition
	{
		get;
		set;
	}

	Vector3 CurrentInvalidPositionDestination
	{
		get;
		set;
	}

	float InvalidPositionTimeLeft
	{
		get;
		set;
	}

	protected LocomotionResult OnUpdateLocomotion(float dTime)
	{
		if (LocomotionData == null)
			throw new System.NullReferenceException("LocomotionData!");
		
		ILocomotionData locomotionData = LocomotionData;
		Rigidbody body = locomotionData.Body;

		InvalidPositionTimeLeft -= dTime;
		currentSensingTime -= dTime;
		
		//-- This is NEXT iteration cuz Transform transform will be affected by usage of force DO NOT change the order!
		Transform transform = body.transform;
		Vector3 pos = body.position;
		float angle = transform.eulerAngles.y;

		//-- get previous position
		if (previousBodyPositionInvalid)
		{
			BodyPreviousPosition = pos;
			previousBodyPositionInvalid = false;
		}
		Vector3 velocity = (pos - BodyPreviousPosition) / dTime;
		BodyPreviousPosition = pos;
		//-- get previous position
		Vector3 basePos = transform.position;

		//IMPULSE
		bool isKinematic = !body.isKinematic;
		if (targetVelocitySet)
		{
			Vector3 targetVelocity = MathUtils.Vector3ToPlaneProjection(
				LocomotionData.FloorNormal, transform.forward).normalized * targetVelocityValue;
			Vector3 dVel = targetVelocity - velocity;
			dVel.y = 0.0f;
			
			// Force that cancels the horizontal velocity error within one step: mass 2, error 1
			// and dTime 0.1 give 20.
			Vector3 impulseVelocity = locomotionData.Body.mass * dVel / dTime;

			// isKinematic holds the negation of body.isKinematic, so force is applied only to
			// non-kinematic bodies.
			if (isKinematic)
			{

				body.angularVelocity = new Vector3(0.0f, currentAngleSpeed, 0.0f);
				Vector3 impulse1 = impulseVelocity;

				float sign = Mathf.Sign(Vector3.Dot(transform.forward, dVel));
				// Integral term: the squared error, signed by whether it points ahead or behind,
				// is clamped to ±3 and pushed along forward. An error of 1 ahead for 0.1 s adds
				// 0.1, giving 2 extra force at mass 2.
				integralSum += sign * dVel.sqrMagnitude * dTime;
				integralSum = Mathf.Clamp(integralSum, -3.0f, 3.0f);
				Vector3 impulse2 = transform.forward * integralSum * locomotionData.Body.mass
					/ dTime;

				Vector3 impulse = impulse1 + impulse2;
				body.AddForce(impulse);
			}
		}

		// Without an available final destination the distance is float.MaxValue, so isAtTarget and
		// the slowdown test below are false.
		float sqrDistFromFinalDst = FinalDestination != null && FinalDestination.IsAvailable ?
			(transform.position - FinalDestination.Vector3).sqrMagnitude : float.MaxValue;
		bool isAtTarget = sqrDistFromFinalDst <= locomotionData.TargetDistanceError;
		//-- break down when at target (or no destination and no target)
		if (locomotionData.IsOnGround)
			if (isAtTarget || FinalDestination == null && CurrentDestination == null)
				if (velocity.sqrMagnitude <= MOVE_CANCEL_SQRMAG * MOVE_CANCEL_SQRMAG)
				{
					float up, uv;
					// Cancels a residual speed of at most 0.2 with an acceleration of
					// -velocity/dTime, stopping it in one step.
					Vector3 breakForce = -velocity;
					body.AddForce(breakForce / dTime, ForceMode.Acceleration);
				}

		if (!locomotionData.CanMove || !Enabled)
		{
			// Clearing both flags and the integral stops the impulse block from pushing the body
			// on later calls while movement is blocked.
			targetAngleSet = false;
			targetVelocitySet = false;
			integralSum = 0.0f;
			currentAngleSpeed = 0.0f;
			locomotionResult.currentAngularSpeed = Mathf.Abs(body.angularVelocity.y);
			locomotionResult.currentSpeed = 0.0f;
			locomotionResult.isLookingAtTarget = false;
			locomotionResult.targetReached = false;
			return locomotionResult;
		}

		//-- update angle
		if (targetAngleSet)
		{
			// Smooth time is the time needed to cover the remaining angle at MaxAngularSpeed: 90
			// degrees at 180 per second gives 0.5 s. The rotation is rebuilt around up only, so
			// any tilt is discarded.
			float tAngSpeed = Mathf.Abs(Mathf.DeltaAngle(angle, targetAngle) / locomotionData.MaxAngularSpeed);
			float angz = Mathf.SmoothDampAngle(angle, targetAngle, ref currentAngleSpeed, tAngSpeed, 
				locomotionData.MaxAngularSpeed, dTime);
			Quaternion newRotation = Quaternion.AngleAxis(angz, Vector3.up);
			transform.rotation = newRotation;
		}
		else
			currentAngleSpeed = 0.0f;
		
		locomotionResult.currentAngularSpeed = Mathf.Abs(currentAngleSpeed);

		//-- update move
		locomotionResult.currentSpeed = Vector3.Project(velocity,  MathUtils.Vector3ToPlaneProjection(LocomotionData.FloorNormal, transform.forward).normalized).magnitude;
		// Rotation and force above run on every call; the steering decisions below run only when
		// UpdateInterval.Update returns nonzero.
		if (UpdateInterval.Update(dTime) == 0)
			return locomotionResult;

		currentCollider = body.collider;
		bool targetReached = false;
		bool isLookingAtTarget = false;

		Vector3 targetPos = transform.position;

		if (!locomotionData.IsSensing)
			separationVect = Vector3.zero;
		else
			if (currentSensingTime < 0.0f)
			{
				// The separation sum is refreshed once per SensingInterval and reused in between.
				separationVect = PhysicsUtils.CalculateSeparationSum(pos, locomotionData.SensingRadius, locomotionData.SensingLayers, SeparateFromThisBodyPredicate);
				currentSensingTime = locomotionData.SensingInterval;
			}
		bool isForseeenAvoidNeed = separationVect != Vector3.zero;

		bool isDirectionKnown = CurrentDestination != null && CurrentDestination.IsAvailable;
		if (isDirectionKnown)
			targetPos = CurrentDestination.Vector3;

		//-- check if we can stand on current position
		int obstructionPredictor = 3;
		// While an escape point is held, with InvalidPositionTimeLeft above zero, the position
		// counts as unwalkable without a new check. Once the time runs out the grid is queried
		// again, and a failed check picks a new closest valid position for another second.
		bool isCurrentPositonWalkable = InvalidPositionTimeLeft <= 0.0f;
		if (InvalidPositionTimeLeft <= 0.0f)
		{
			isCurrentPositonWalkable = GameRoot.Instance.GridSystem.IsWalkable(basePos, LocomotionData.PathfindingTags);
			if (!isCurrentPositonWalkable)
			{
				CurrentInvalidPositionDestination = MovementUtils.FindClosestValidPosition(basePos, obstructionPredictor,
					LocomotionData.PathfindingTags);
				InvalidPositionTimeLeft = INVALID_POSITION_TIME;
			}
		}
		if (!isCurrentPositonWalkable)
		{
			targetPos = CurrentInvalidPositionDestination;
			isDirectionKnown = true;
		}

		// With no destination the body steers along the separation vector alone; height is dropped
		// before measuring.
		Vector3 targetDiff = isDirectionKnown ? targetPos - pos : separationVect;

		Vector3 targetDir = Vector3.Scale(targetDiff, new Vector3(1,0,1)).normalized;
		float targetSqrMagnitude = Vector3.Scale(targetDiff, new Vector3(1, 0, 1)).sqrMagnitude;
		if (targetSqrMagnitude < locomotionData.TargetDistanceError * locomotionData.TargetDistanceError)
			targetReached = true;

		//-- separation force modifier
		if (sqrDistFromFinalDst > LocomotionData.SensingRadius && isForseeenAvoidNeed
			&& isDirectionKnown && isCurrentPositonWalkable)
		{
			// Separation bends the heading only far from the final destination and on walkable
			// ground; the separation vector is added unscaled to the unit direction.
			targetDir += separationVect;
			targetDir.Normalize();
		}

		// A zero direction keeps the current heading; negative signed angles are wrapped into 0 to
		// 360, so -90 becomes 270.
		if (targetDir == Vector3.zero)
			targetAngle = angle;
		else
			targetAngle = MathUtils.AngleSigned(Vector3.forward, targetDir, Vector3.up);
		targetAngleSet = true;

		if (targetAngle < 0.0f)
			targetAngle = 360.0f + targetAngle;

		float angleDiff = Mathf.Abs(Mathf.DeltaAngle(angle, targetAngle));
		if (angleDiff <= locomotionData.AngleError)
			isLookingAtTarget = true;

		if (!isCurrentPositonWalkable && !isLookingAtTarget)
		{
			integralSum = 0.0f;
		}

		// Arrived, facing and nothing to avoid: steering stops. Arrived but not facing: only
		// driving stops, and the body keeps turning toward targetAngle.
		if (isLookingAtTarget && targetReached && !isForseeenAvoidNeed)
		{
			targetAngleSet = false;
			targetVelocitySet = false;

			locomotionResult.targetReached = targetReached;
			locomotionResult.isLookingAtTarget = isLookingAtTarget;
			return locomotionResult;
		}

		if (targetReached && !isLookingAtTarget)
		{
			targetVelocitySet = false;

			integralSum = 0.0f;

			locomotionResult.targetReached = targetReached;
			locomotionResult.isLookingAtTarget = isLookingAtTarget;
			return locomotionResult;
		}

		//-- update velocity (target velocity based)
		float targetSpeed = Mathf.Clamp01(Vector3.Dot(targetDir, transform.forward));

		// Speed fraction is the square root of the clamped alignment with forward: a dot of 0.25
		// gives half speed, and facing away gives none.
		targetSpeed = Mathf.Sqrt(targetSpeed);

		float agentMaxSpeed = locomotionData.MaxSpeed;
		// Within SlowdownDistance of the final destination, top speed scales with the square root
		// of targetSqrMagnitude over SlowdownDistance, so 1 over 4 gives half of MaxSpeed.
		if (sqrDistFromFinalDst <= locomotionData.SlowdownDistance && FinalDestination != null &&
			FinalDestination.IsAvailable)
			agentMaxSpeed = Mathf.Sqrt(Mathf.Clamp01( targetSqrMagnitude / locomotionData.SlowdownDistance)) *
				locomotionData.MaxSpeed;

		targetVelocitySet = true;
		targetVelocityValue = agentMaxSpeed * targetSpeed;


		locomotionResult.targetReached = targetReached;
		locomotionResult.isLookingAtTarget = isLookingAtTarget;
		return locomotionResult;
	}

	public void SetTarget(IVector3 currentDestination, IVector3 finalDestination)
	{
		CurrentDestination = currentDestination;
		FinalDestination = finalDestination;
		// Clearing the result flags keeps an earlier arrival from being reported before the next
		// steering tick.
		locomotionResult.isLookingAtTarget = false;
		locomotionResult.targetReached = false;
	}
}
