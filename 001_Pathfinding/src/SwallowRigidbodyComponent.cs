/*
 * Animates a rigidbody being swallowed into a destination transform. CreateSwallowGameObject makes
 * a helper object that waits out an optional delay, then shrinks the body while pulling it toward
 * the destination, invokes the callback and destroys both. If the body or the destination
 * disappears first, only the helper is removed and the callback does not run.
 */
using UnityEngine;

public class SwallowRigidbodyComponent : MonoBehaviour
{
	// Parameters
	public float swallowTime = 0.3f;

	// Components/Objects
	public Transform Destination { get; protected set; }

	public Rigidbody Body { get; protected set; }

	
	// Variables
	private System.Action OnSwallowed { get; set; }

	private Vector3 bodyStartPosition;
	private float time;
	private Transform bodyTransform;
	private float initialDistance;


	// Methods
	public static GameObject CreateSwallowGameObject(Transform destination, Rigidbody body, float delayTime, System.Action onSwallowed)
	{
		var SwallowObject = new GameObject();
		var swallowRigidbodyComponent = SwallowObject.AddComponent<SwallowRigidbodyComponent>();
		swallowRigidbodyComponent.Initialize(destination, body, delayTime, onSwallowed);
		return SwallowObject;
	}

	private void Initialize(Transform destination, Rigidbody body, float delayTime, System.Action onSwallowed)
	{
		this.Destination = destination;
		this.Body = body;
		this.bodyTransform = this.Body.transform;
		this.Body.velocity = Vector3.zero;
		this.bodyStartPosition = bodyTransform.position;
		this.initialDistance = (this.Destination.position - bodyTransform.position).magnitude;
		// The timer includes the delay, so k stays clamped at 1 for delayTime seconds and then
		// falls linearly to 0 over swallowTime; e.g. 0.3 + 0.2 gives 0.5 s in total.
		this.time = swallowTime + delayTime;
		this.OnSwallowed = onSwallowed;
	}

	void Update ()
	{
		// A zero delta, as while paused, leaves the animation where it is.
		if (Time.deltaTime == 0.0F) {
			return;
		}

		this.time -= Time.deltaTime;
		var k = Mathf.Clamp01 (time / swallowTime);
		if (k < 0.0F) {
			k = 0.0F;
		}
		if (k == 0.0F) {
			if (this.OnSwallowed != null) {
				this.OnSwallowed();
			}
			this.DestroyFruitConsumption(true);
		}
		if (this.Body != null && this.Destination != null) {
			this.bodyTransform.localScale = Vector3.one * k;
			// Each frame the body covers the fraction (1 - k) of the remaining gap; at k 0.5 it
			// moves halfway.
			var movement = (this.Destination.position - this.bodyTransform.position) * (1.0F - k);
			this.Body.position += movement;
		}
		else {
			this.DestroyFruitConsumption (false);
		}

		if (this.Destination == null) {
			this.DestroyFruitConsumption (false);
		}
	}

	private void DestroyFruitConsumption(bool destroyFruit)
	{
		if (destroyFruit && this.Body != null) {
			ObjectUtils.Destroy (this.Body.gameObject);
		}

		ObjectUtils.Destroy (this.gameObject);
	}
}
