/*
 * In LateUpdate, copies the target's position onto this object through a Vector3Transform wrapper
 * and skips frames where the wrapper reports it is unavailable. Start requires a target, and
 * SetTarget replaces both the target and the wrapper.
 */
using System;
using UnityEngine;


	public class FollowTransformComponent : MonoBehaviour 
	{
		
		public Transform target;


		//============================
		// Attributes
		//============================

		IVector3 TargetPosition {get; set;}


		//============================
		// Messages
		//============================

		void Start()
		{
			if (target == null)
				throw new NullReferenceException("target");
			
			TargetPosition = new Vector3Transform(target);
        }

		public void SetTarget(Transform target)
		{
			this.target = target;
			TargetPosition = new Vector3Transform(target);
		}

		void LateUpdate()
		{
			// Before Start or SetTarget runs, the wrapper is null and nothing moves.
			if (TargetPosition == null)
				return;

            if (! TargetPosition.IsAvailable)
                return;

            transform.position = TargetPosition.Vector3;
		}
	}
