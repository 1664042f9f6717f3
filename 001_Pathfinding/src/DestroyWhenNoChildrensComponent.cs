/*
 * Each frame, destroys destroyTarget once the observed transform has no children or has itself
 * been destroyed; Awake defaults both fields to this object.
 */
using UnityEngine;


	public class DestroyWhenNoChildrensComponent : MonoBehaviour 
	{
		
		public GameObject destroyTarget;
		
		public Transform observedObject;


		//============================
		// Messages
		//============================
	
		void Awake()
		{
			if (destroyTarget == null)
				destroyTarget = gameObject;

			if (observedObject == null)
				observedObject = transform;
		}
		
		void Update()
		{
			if (observedObject == null || observedObject.childCount == 0)
				ObjectUtils.Destroy(destroyTarget);
		}
	}
