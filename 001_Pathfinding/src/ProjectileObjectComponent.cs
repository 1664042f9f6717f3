/*
 * Flies a physics projectile straight along its own forward axis, pushing its rigidbody each fixed
 * step toward maxSpeed until lifeTime runs out. Initialize must give it an owner before Start,
 * otherwise Start throws. On any trigger or collision contact, SomethingHit looks for an
 * IAttackTargetComponent up the hierarchy of the hit object and decides whether to deal damage and
 * explode. Explode spawns the optional explosion prefab and destroys the projectile.
 */
using UnityEngine;


public class ProjectileObjectComponent : MonoBehaviour
{
	// Prefabs
	public GameObject explosionPrefab;

	// Predicates
	public CharacterPredicatesCollection targetCharacters;

	// Parameters
	public int damage = 10;

	public float maxSpeed = 5.0F;
	public float lifeTime = 5.0F;

	// Variables
	public int Damage
	{
		get { return damage; }
	}

	public ICharacter Owner { get; set; }

	private Transform Transform { get; set; }

	private bool IsInitialized { get; set; }


	// Methods
	private void Awake ()
	{
		Transform = this.transform;
	}

	private void Start ()
	{
		if (!IsInitialized) {
			throw new GameException("is not initilized call initialize before start");
		}
	}

	public void Initialize (ICharacter owner)
	{
		Owner = owner;
		
		IsInitialized = true;
	}

	private void FixedUpdate()
	{
		// The field itself is the countdown, so the inspector value is the total flight time in
		// seconds; e.g. 5 seconds with a 0.02 s step explodes after 250 steps.
		lifeTime -= Time.fixedDeltaTime;
		if (lifeTime <= 0.0F) {
			Explode ();
		}
		else {
			var direction = this.Transform.forward;
			// The wanted velocity is forward times maxSpeed; the force pushes the current
			// rigidbody velocity toward it within one fixed step.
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

			// Hitting its own owner is ignored, compared by reference, and the projectile keeps
			// flying without exploding.
			if (target.Object == this.Owner) {
				return;
			}

			var character = target.Object as ICharacter;
			// A character that fails targetCharacters for this owner gets no damage and causes no
			// explosion, so the projectile passes on.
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
