/*
 * Spring-like socket that pulls an attached rigidbody toward a point fixed in the socket's local
 * space. Each FixedUpdate eases that target from the body's current position and applies the force
 * from PhysicsUtils.CalculateForce at the body. Attaching first detaches any previous body, and
 * detaching wakes the body so physics resumes on it.
 */
using UnityEngine;

public class HangingFruitLinkComponent : MonoBehaviour, IRigidbodyLink
{
	public	Vector3			relativeChildPosition	= Vector3.zero;

	private	Vector3			lastLinkPosition;


	public	Rigidbody		AttachedBody { get;protected set; }
	public	bool			IsChildBodyAttached { get { return AttachedBody != null; } }

	public	Transform		Transform { get;set; }
	private	Transform		ChildBodyTransform { get;set; }

	



	private void Awake()
	{
		Transform				= transform;
	}

	private void Start()
	{
		lastLinkPosition		= Transform.position;
	}

	private void FixedUpdate()
	{
		if(AttachedBody != null)
		{
			Vector3	worldChildActualPosition	= ChildBodyTransform.position;
			Vector3	worldChildDesiredPosition	= Transform.TransformPoint(relativeChildPosition);
			// The Slerp factor is fixedDeltaTime * 2. With 0.02 s steps that is 0.04, so each step
			// aims only 4% of the way toward the socket point.
			Vector3	interpolatedDesiredPosition	= Vector3.Slerp(worldChildActualPosition, worldChildDesiredPosition, Time.fixedDeltaTime*2f);

			Vector3	correctiveForce				= PhysicsUtils.CalculateForce(
													AttachedBody.mass,
													AttachedBody.velocity,
													interpolatedDesiredPosition,
													worldChildActualPosition,
													Time.fixedDeltaTime);
			AttachedBody.AddForceAtPosition(correctiveForce, worldChildActualPosition);
		}
	}

	public void AttachChildBody(Rigidbody body)
	{
		DetachChildBody();

		AttachedBody					= body;
		if(AttachedBody != null)
			ChildBodyTransform			= AttachedBody.gameObject.transform;
	}

	public void DetachChildBody()
	{
		if(AttachedBody == null)
			return;

		AttachedBody.WakeUp();
		AttachedBody					= null;
	}
	
	private void OnDestroy()
	{
		DetachChildBody();
	}
}
