/*
 * Holds a Rigidbody at this object's pose and releases it carrying the link's own motion.
 * FixedUpdate estimates the link's velocity from how far it moved since the previous physics step.
 * While a body is attached, it also copies the link's position and rotation onto that body.
 * Attaching makes the body kinematic and turns off its gravity and collider. Detaching restores
 * them and launches the body.
 */
using UnityEngine;

public class FixedFruitLinkComponent : MonoBehaviour, IRigidbodyLink
{
	public Vector3 relativeChildPosition = Vector3.zero;
	public Rigidbody AttachedBody { get; protected set; }
	public bool IsChildBodyAttached { get { return AttachedBody != null; } }

	public Vector3 Velocity { get; protected set; }
	private Vector3 lastLinkPosition;

	public Transform Transform { get; set; }
	private Transform ChildBodyTransform { get; set; }

	public float VelocityBoost { get; set; }

	private void Awake()
	{
		Transform = transform;
	}

	void Start()
	{
		lastLinkPosition = Transform.position;
	}
	
	void FixedUpdate()
	{
		Vector3 currentPosition = Transform.position;
		Velocity = (currentPosition - lastLinkPosition) / Time.deltaTime;
		lastLinkPosition = currentPosition;

		if (AttachedBody != null)
		{
			SetChildBodyTransform(Transform);
		}
	}


	public void AttachChildBody(Rigidbody body)
	{
		// Any previously attached body is released before the new one is taken.
		DetachChildBody();

		AttachedBody = body;

		if (AttachedBody != null)
		{
            ChildBodyTransform = AttachedBody.gameObject.transform;
			AttachedBody.useGravity = false;
			AttachedBody.collider.enabled = false;
            AttachedBody.isKinematic = true;
            SetChildBodyTransform(ChildBodyTransform);
		}
	}
	
	public void DetachChildBody()
	{
		if (AttachedBody == null)
			return;

		AttachedBody.WakeUp();
		AttachedBody.useGravity = true;
		AttachedBody.collider.enabled = true;
        AttachedBody.isKinematic = false;

		// A Velocity of (2,0,0) and a boost of 1 give (3,0,0). A zero velocity normalizes to zero,
		// so no boost is added.
		AttachedBody.velocity = Velocity + Velocity.normalized * VelocityBoost;
		AttachedBody = null;
	}

    private void OnDestroy()
    {
        DetachChildBody();
    }

	public void SetChildBodyTransform(Transform transf)
	{
		AttachedBody.position = transf.position;
		AttachedBody.rotation = transf.rotation;
	}
}
