/*
 * Sets a collider's enabled flag to enableCollider, either at once in Start when timeToAction is
 * zero or less, or after that many seconds. The component then disables itself.
 */
using UnityEngine;
using System.Collections;
using System;

public class EnableColliderComponent : MonoBehaviour {
	public Collider targetCollider;
	public float timeToAction;
	public bool enableCollider;

	public void Start() {
		if(targetCollider == null) {
			throw new NullReferenceException("targetCollider");
		}

		if(timeToAction <= 0.0f) {
			DoAction();
		} else {
			StartCoroutine(WaitAndActivateCollider(timeToAction));
		}
	}

	IEnumerator WaitAndActivateCollider(float waitTime) {
	    yield return new WaitForSeconds(waitTime);
		// Does nothing if the collider was destroyed during the wait.
		if(targetCollider != null) {
			DoAction();
		}
	}

	private void DoAction() {
		targetCollider.enabled = enableCollider;
		enabled = false;
	}

}
