/*
 * Moves the object along a constant-acceleration path, with its initial velocity tilted by a
 * random angle chosen once in Awake.
 */
using UnityEngine;
using System;

public class KinematicallyInfluencedPositionComponent : MonoBehaviour
{
	public Vector3 positionShift = Vector3.zero;
	
	public Vector3 initialVelocity = Vector3.zero;
	public float initialVelocityRandomAngle = 0f;
	public Vector3 initialVelocityRandomizeAxis = new Vector3(0f, 0f, 1f);
	public Vector3 acceleration = Vector3.zero;

	public Vector3 ResultedInitialVelocity { get; set; }

	private Transform Transform { get; set; }

	private float cumulatedTime = 0f;

	private Vector3 appliedOffset = Vector3.zero;

	private void Awake()
	{
		Transform = transform;
		// The angle is uniform in [-angle, +angle]. For example, an angle of 30 and a Random.value
		// of 0.25 give 0.25*60-30 = -15 degrees about the axis.
		float rndAngle = UnityEngine.Random.value * initialVelocityRandomAngle * 2 - initialVelocityRandomAngle;
		ResultedInitialVelocity = Quaternion.AngleAxis(rndAngle, initialVelocityRandomizeAxis) * initialVelocity;
	}

	private void LateUpdate()
	{
		if (Time.deltaTime == 0)
			return;

		cumulatedTime += Time.deltaTime;

		// Full displacement since Awake; only the change since the last frame is applied,
		// so movement follows the formula exactly.
		Vector3 shift = ResultedInitialVelocity * cumulatedTime + acceleration * 0.5f * cumulatedTime * cumulatedTime;

		// positionShift is part of every offset but changes the difference only on the first
		// frame, so it acts as a one-time jump.
		Vector3 offset = shift + positionShift;
		Transform.position += offset - appliedOffset;
		appliedOffset = offset;
	}
}
