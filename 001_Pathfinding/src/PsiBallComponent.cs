/*
 * Homing variant of the projectile: the Target, Owner, Damage and Transform it uses come from the
 * AttackObjectComponent base. Each fixed step it counts down lifeTime and explodes early if the
 * target is gone, the owner is destroyed or disabled, or a character target no longer passes
 * targetCharacters. Otherwise it pushes the rigidbody toward the target's current position at
 * maxSpeed. Contact handling matches ProjectileObjectComponent: the owner is ignored, rejected
 * characters let it pass, and anything else explodes it.
 */
using UnityEngine;


public class PsiBallComponent : AttackObjectComponent
{
	// Prefabs
	public GameObject explosionPrefab;

	// Predicates
	public CharacterPredicatesCollection targetCharacters;

	// Parameters
	public float maxSpeed = 5.0F;
	public float lifeTime = 4.0F;

	// Variables
	// Methods
	private void FixedUpdate()
	{
		lifeTime -= Time.fixedDeltaTime;
		if (lifeTime <= 0.0F) {
			this.Explode ();
		}
		else {
			if (!this.Target.IsAvailable || this.Owner.IsDestroyed || !this.Owner.Enabled) {
				Explode ();
				return;
			}

			var character = this.Target.Object as ICharacter;
			if (character != null && !this.targetCharacters.Result(this.Owner, character)) {
				Explode ();
				return;
			}

			// The direction is recomputed from the live target position every step, so the ball
			// curves after a moving target.
			var direction = (this.Target.Position.Vector3 - this.Transform.position).normalized;

			var targetVelocity = direction * this.maxSpeed;
			var forceVector = PhysicsUtils.CalculateForce (this.rigidbody.mass, this.rigidbody.velocity, targetVelocity, Time.fixedDeltaTime);
			this.rigidbody.AddForce(forceVector);
			this.Transform.TransformDirection(direction);
		}
	}

	private void OnTriggerEnter (Collider other)
	{
		this.SomethingHit(other.gameObject);
	}
	
	private void OnCollisionEnter (Collision collisionInfo)
	{
		this.SomethingHit (collisionInfo.gameObject);
	}

	private void SomethingHit (GameObject something)
	{
		var targetComponent = ObjectUtils.FindComponentUp<IAttackTargetComponent> (something.transform);
		if (targetComponent != null && targetComponent.AttackTarget != null && targetComponent.AttackTarget.IsAvailable) {
			var target = targetComponent.AttackTarget;

			if (target.Object == this.Owner) {
				return;
			}

			var character = target.Object as ICharacter;
			if (character != null) {
				if (this.targetCharacters.Result(this.Owner, character)) {
					target.SufferDamage(this.Owner, this.Damage);
					this.Explode ();
				}
			}
			else {
				target.SufferDamage(this.Owner, this.Damage);
				this.Explode ();
			}
		}
		else {
			this.Explode();
		}
	}
	
	private void Explode()
	{
		if (this.explosionPrefab != null) {
			Instantiate(this.explosionPrefab, this.Transform.position, this.Transform.rotation);
		}
		
		ObjectUtils.Destroy (this.gameObject);
	}
}
