/*
 * Computes a push away from nearby colliders on targetLayers within sensingRadius of a position.
 * Each neighbor adds a unit vector pointing away from its rigidbody's position, weighted from 1 at
 * the center down to 0 at the sensing radius. The sum gives a direction, and
 * CalculateSeparationForce scales its normalized value by mass and acceleration. UpdateSeparation
 * applies that force, with its vertical part removed, to the Rigidbody found in Start.
 */
using System;
using UnityEngine;

public class SeparationForceComponent : MonoBehaviour
{
	public float separationAcceleration = 100;
	
	public Transform characterCollider;
	
	public float sensingRadius;
	public LayerMask targetLayers;
	
	private Rigidbody body;

	private void Start()
	{
		if(characterCollider == null)
			characterCollider = transform;
		
		// The Rigidbody must be on characterCollider itself; if it is missing, Start throws.
		body = characterCollider.rigidbody;
		if(body == null)
			throw new MissingComponentException("Missing 'Rigidbody' Component attached to characterCollider!");
	}

	private void FixedUpdate ()
	{
	}
	
	private void UpdateSeparation(float dTime)
	{
		var separationForce = CalculateSeparationForce(characterCollider.position, sensingRadius, body.mass, separationAcceleration, targetLayers, true);
		// The vertical part is dropped after normalizing, so the horizontal force is smaller than
		// mass * acceleration whenever the sum points partly up or down.
		separationForce.y = 0;
		body.AddForce(separationForce);
	}
	
	public Vector3 CalculateSeparationDirection(bool fixForSelfCollider)
	{
		var separationSum = CalculateSeparationSum(characterCollider.position, sensingRadius, targetLayers, fixForSelfCollider);
		return separationSum;
	}
	
	public Vector3 CalculateSeparationForce(Vector3 position, float sensingRadius, float mass, float acceleration, LayerMask targetLayers, bool fixForSelfCollider)
	{
		// Only the direction of the sum is kept. A zero sum normalizes to zero, which gives no
		// force.
		var separationForce = CalculateSeparationSum(position, sensingRadius, targetLayers, fixForSelfCollider).normalized * mass * acceleration;
		return separationForce;
	}
	
	public Vector3 CalculateSeparationSum(Vector3 position, float sensingRadius, LayerMask targetLayers, bool fixForSelfCollider)
	{
		Collider[] nearColliders;
		nearColliders = PhysicsUtils.OverlapSphereFix
		(
			position, sensingRadius, targetLayers.value
		);
		
		Vector3 separationSum = Vector3.zero;
		int equalToThisCenterCollidersCount = 0;
		
		foreach (var nearCollider in nearColliders)
		{
			// Distance is measured to each hit collider's attached rigidbody position, not to the
			// collider's bounds.
			Vector3 colliderCenter = nearCollider.rigidbody.position;
			Vector3 localDirection = position - colliderCenter;
			
			// A neighbor at exactly this position has no direction and adds nothing to the sum, so
			// it is counted here instead.
			if(localDirection == Vector3.zero)
				equalToThisCenterCollidersCount++;
			
			// Linear weight by distance. For example, sensing radius 2 and distance 0.5 give 1 -
			// 0.25 = 0.75; at or beyond the radius the weight is 0.
			float localSeparationScale = 1 - Mathf.Clamp01(localDirection.magnitude / sensingRadius);
			
			separationSum += localDirection.normalized * localSeparationScale;
		}
		
		// When the caller's own collider is among the hits at the same center, fixForSelfCollider
		// discounts it so it alone does not trigger the random push.
		if(fixForSelfCollider)
			equalToThisCenterCollidersCount--;
		
		//in case they are equal, we apply random vector separation
		if(equalToThisCenterCollidersCount > 0)
		    separationSum += UnityEngine.Random.onUnitSphere;
		
		return separationSum;
	}
}
