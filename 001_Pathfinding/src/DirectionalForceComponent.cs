/*
 * Awake gives a one-off push to every non-kinematic rigidbody whose collider overlaps a sphere of
 * rangeOfInfluence on targetLayer, then destroys this object if autoDestroy is set.
 * MathUtils.RandomVector varies the force by angle, and the result is rotated by this object's
 * rotation; it is drawn again for each body when randomizeForceForEachObject is set. A body that
 * belongs to a character is pushed only if the target predicates accept that character. If the
 * character's AI is an IMovementAI, its locomotion is locked through a semaphore for 0.5 seconds.
 */
using UnityEngine;


	public class DirectionalForceComponent : MonoBehaviour 
	{
	
		public Vector3 force = Vector3.up;
		
		public ForceMode forceMode = ForceMode.VelocityChange;
		
		public bool randomizeForceForEachObject = true;
		
		public float angle = 0.0f;
		
		public float rangeOfInfluence = 4.0f;
		
		public CharacterPredicatesCollection target = null;

		public bool worksOnNonCharacterBodies = false;
		
		public LayerMask targetLayer = 0;
		
		public bool autoDestroy = false;

		
		//============================
		// Messages
		//============================

		void Awake()
		{
			var r = transform.rotation;
			var f = r * MathUtils.RandomVector(force, angle);
			
			var rangeOfInfluenceColliders = PhysicsUtils.OverlapSphereFix(transform.position, rangeOfInfluence, targetLayer.value);
			
			for(int i = 0; i < rangeOfInfluenceColliders.Length; ++i)
			{
				// Character part has only non kinematic rigid body
				var regid = rangeOfInfluenceColliders[i].rigidbody;

				if (regid != null && regid.isKinematic == false)
				{
					// Stop character from moving
                    
					var characterPart = regid.transform.FindComponentUp<ICharacterComponent>();
					
					if (characterPart != null && characterPart.Character != null)
					{
						// target is consulted only for character bodies; any other non-kinematic
						// body is pushed with no filtering.
						if (target.Result(characterPart.Character) == false)
							continue;
						
						var m = characterPart.Character.AgentAI as IMovementAI;
						
 						if (m != null)
						{
							var access = m.LocomotionSuspended.GetSemaphoreAccess();	
							// Lock locomotion
							access.Signal();
							
							// Release locomotion after some time
							GameRoot.Instance.TaskManager.Add(new TimeTriggeredTask<SemaphoreAccess>(
								0.5f,
								semaphoreAccess => semaphoreAccess.Release(),
								access
								));
						}
					}
					
					
					

					regid.AddForce(f, forceMode);
					
					if (randomizeForceForEachObject)
						f = r * MathUtils.RandomVector(force, angle);
				}
			}
			
			if (autoDestroy)
				ObjectUtils.Destroy(gameObject);
		}
	}
