/*
 * Destroys this object on the first frame that observedTarget is destroyed or was never assigned.
 */
using UnityEngine;


	public class DestroyWhenObjectDestroyedComponent : MonoBehaviour 
	{
		
		public Transform observedTarget;


		//============================
		// Messages
		//============================
		
		void Update()
		{
			if (observedTarget == null)
				ObjectUtils.Destroy(transform);
		}
	}
