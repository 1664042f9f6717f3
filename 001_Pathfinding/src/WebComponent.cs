/*
 * Holds a character in place for duration seconds. Initialize, which must run before Start, joins
 * the web to the target with a FixedJoint and signals the target's locomotion-suspension
 * semaphore. Update removes the web when time runs out, the target is destroyed or the target
 * leaves the ground. DestroyWeb releases the semaphore it signalled and destroys the web.
 */
using UnityEngine;

public class WebComponent : MonoBehaviour
{
	// Parameters
	public float duration = 2.0F;
	private float timeLeft;

	// Variables
	private ICharacter Target { get; set; }

	private Rigidbody CharacterRigidbody { get; set; }

	private bool IsInitialized { get; set; }

	private SemaphoreAccess WebbedCharacterLocomotionSemaphore { get; set; }

	// Methods
	private void Start ()
	{
		if (!this.IsInitialized) {
			throw new GameException("object was not initialized, zall Initialize before Start");
		}
	}

	public void Initialize (ICharacter target)
	{
		this.Target = target;
		this.timeLeft = this.duration;
		this.transform.position = target.Position;
		this.CharacterRigidbody = this.Target.CharacterModel.CharacterCollider.rigidbody;

		var movementAI = this.Target.AgentAI as IMovementAI;
		if (movementAI != null) {
			this.WebbedCharacterLocomotionSemaphore = movementAI.LocomotionSuspended.GetSemaphoreAccess();
			this.WebbedCharacterLocomotionSemaphore.Signal();
		}

		if (this.Target.CharacterModel.IsOnGround) {
			var fixedJoint = this.gameObject.AddComponent<FixedJoint> ();
			fixedJoint.connectedBody = this.CharacterRigidbody;
		}
		else {
			// An airborne target gets no joint; the zero timer makes the first Update remove the
			// web and lift the suspension.
			this.timeLeft = 0.0F;
		}
		
		this.IsInitialized = true;
	}

	private void Update ()
	{
		if (Time.deltaTime == 0.0F) {
			return;
		}

		this.timeLeft -= Time.deltaTime;
		if (this.timeLeft <= 0.0F || this.Target.IsDestroyed || !this.Target.CharacterModel.IsOnGround) {
			DestroyWeb();
		}
	}

	private void DestroyWeb ()
	{
		// Release runs only if Signal ran, which needs a target whose AgentAI is an IMovementAI.
		if (this.WebbedCharacterLocomotionSemaphore != null) {
			this.WebbedCharacterLocomotionSemaphore.Release();
		}
		ObjectUtils.Destroy (this.gameObject);
	}
}
