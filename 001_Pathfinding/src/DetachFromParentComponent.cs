/*
 * Moves this object to the scene root in Awake and keeps its world position.
 */
using UnityEngine;


	public class DetachFromParentComponent : MonoBehaviour 
	{
	
		//============================
		// Messages
		//============================

		void Awake()
		{
			gameObject.transform.parent = null;
		}
	}
