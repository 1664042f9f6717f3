/*
 * A pickup that a rigidbody pushes toward the nearest character carrying an
 * EvilPlantCharacterComponent, and that heals that character on arrival. Start picks the target
 * and stores it in the socket from Sockets.GetSocket. The socket's ObjectChanged handler caches
 * the plant component whose bubblesTarget FixedUpdate steers toward. Each physics step either
 * destroys the bubble, when its lifetime is spent or the target is gone or dead, or applies a
 * steering force. Activation heals through IStatusAI, clears the socket and destroys the object.
 */
using System;
using System.Linq;
using UnityEngine;

public class EvilPlantHealthBubbleComponent : BaseDestroyableMonoBehaviour {
	public SphereCollider sphereCollider;
	public Rigidbody body;
	public LayerMask collidersMask;
	public GameObject onDestroyEffectPrefab;
	private float testRayRadius;

	public float lifetime = 120f;
	public int healthReplenishValue = 10;

	public float forceMagnitude = 10f;
	public float testRayLength = 3f;

	public float activationDistance = 1f;

	private Transform Transform { get; set; }
	private ISocket<ICharacter> CurrentTargetCharacterSocket { get; set; }
	private EvilPlantCharacterComponent EvilPlantCharacterComponent { get; set; }
	private Vector3 StartingPosition { get; set; }

	void Awake() {
		if(this.sphereCollider == null)
			throw new NullReferenceException("sphereCollider");
		// The obstacle sphere cast and the activation range both use the collider radius, so they
		// match the bubble's size.
		this.testRayRadius = this.sphereCollider.radius;

		if(this.body == null)
			throw new NullReferenceException("body");

		this.Transform = this.transform;

		DestroyableObjectComponent.AddToTarget(this.gameObject, this);

		this.CurrentTargetCharacterSocket = Sockets.GetSocket<ICharacter>();
		// Subscribing before Start assigns the target lets the handler cache the plant component
		// that FixedUpdate needs.
		this.CurrentTargetCharacterSocket.ObjectChanged += this.CurrentTargetCharacterSocket_ObjectChanged;
	}

	private void CurrentTargetCharacterSocket_ObjectChanged(object sender, SocketObjectChangedEventArgs<ICharacter> args) {
		// Reset first so that a null new target leaves no stale component behind.
		EvilPlantCharacterComponent = null;
		if(args.NewObject != null)
			EvilPlantCharacterComponent = args.NewObject.AgentRoot.GetComponent<EvilPlantCharacterComponent>();
	}

	void Start() {
		StartingPosition = this.transform.position;

		//target nejblizsi
		SetTargetCharacter();

		// If no plant character exists, the bubble removes itself without spawning the destroy
		// effect.
		if(this.CurrentTargetCharacterSocket.Object == null) {
			ObjectUtils.Destroy(this.gameObject);
		}
	}

	void SetTargetCharacter() {
		ICharacter[] evilPlants = GameRoot.Instance.ObjectsManager.CharactersManager
			.GetCharacters(x => x.AgentRoot.GetComponent<EvilPlantCharacterComponent>() != null)
			.ToArray();

		ICharacter result = null;
		if(evilPlants.Length > 0) {
			Vector3 position = Transform.position;
			// Squared distance picks the same nearest character as true distance, without a square
			// root.
			result = evilPlants.MinBy(x => (position - x.Position).sqrMagnitude);
		}

		this.CurrentTargetCharacterSocket.Object = result;
	}

    void FixedUpdate() {
		float deltaTime = Time.fixedDeltaTime;

		this.lifetime -= deltaTime;
		if(lifetime < 0f 
				|| this.CurrentTargetCharacterSocket.Object == null 
				|| this.CurrentTargetCharacterSocket.Object.CharacterModel.IsDead) {
			this.GenerateDestroyEffectPrefab();
			ObjectUtils.Destroy(this.gameObject);
		}
		else {
			Vector3 position = this.Transform.position;
			Vector3 direction = this.EvilPlantCharacterComponent.bubblesTarget.position - position;
			float distance = direction.magnitude;
			Vector3 normalizedDirection = distance > 0 ? direction / distance : Vector3.zero;
			Ray ray = new Ray(position, normalizedDirection);

			float upRatio = 0f;
			float ratio = 1f;
			RaycastHit hit;
			// The cast runs only while the target is farther than testRayLength. A hit scales the
			// forward part down and the upward part up. With a length of 3 and a hit at 0.75,
			// ratio is 0.25 and upRatio is 0.75, so the bubble climbs over the obstacle.
			if(distance > this.testRayLength && Physics.SphereCast(ray, this.testRayRadius, out hit, this.testRayLength, this.collidersMask)) {
				float rayDistanceRatio = hit.distance / this.testRayLength;
				ratio = rayDistanceRatio;
				upRatio = 1f - rayDistanceRatio;
			}
			// Normalizing keeps the force at forceMagnitude. When the target sits exactly on the
			// bubble, both parts are zero and no force is applied.
			Vector3 force = (Vector3.up * upRatio + normalizedDirection * ratio).normalized * this.forceMagnitude;

			body.AddForce(force);

			// The radius is added to the threshold, so with activationDistance 1 and radius 0.5
			// the bubble activates at 1.5 units.
			if(distance <= this.activationDistance + this.testRayRadius) {
				this.Activate();
			}
		}
	}

	void Activate() {
		IStatusAI agentAI = this.CurrentTargetCharacterSocket.Object.AgentAI as IStatusAI;
		if(agentAI != null) {
			agentAI.ReplenishHealth(this.healthReplenishValue);
		}

		this.GenerateDestroyEffectPrefab();

		// The target is cleared before destruction so the socket no longer points at the healed
		// character.
		this.CurrentTargetCharacterSocket.Object = null;
		ObjectUtils.Destroy(this.gameObject);
	}

	protected override void OnDestroyInDestroyable() {
		base.OnDestroyInDestroyable();
		// External destruction also clears the socket, as Activate does.
		GameObject.Destroy(this.gameObject);

		this.CurrentTargetCharacterSocket.Object = null;
	}

	private void GenerateDestroyEffectPrefab() {
		if(this.onDestroyEffectPrefab != null)
			Instantiate(this.onDestroyEffectPrefab, this.Transform.position, this.transform.rotation);
	}
}
