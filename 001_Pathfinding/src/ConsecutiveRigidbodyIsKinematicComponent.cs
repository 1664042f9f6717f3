/*
 * Switches the rigidbodies of a list of transforms to one chosen isKinematic value, one element
 * after another over time. Start can reorder the elements by squared distance to a sort point,
 * which is either the given transform or the average position of the elements, and reverses the
 * order for FurthestFirst. FixedUpdate advances a timer, turns it into a 0..1 fraction through the
 * curve, and applies the setting to each element that the fraction newly covers.
 */
using UnityEngine;
using System;

public class ConsecutiveRigidbodyIsKinematicComponent : MonoBehaviour {
	public Transform[] elements;
	public Transform sortPointTransform;
	public enum SortType {
		none, ClosestFirst, FurthestFirst
	}
	public SortType sortType = SortType.FurthestFirst;
	public AnimationCurve progressInTime = AnimationCurve.Linear(0.0f, 0.0f, 3.0f, 1.0f);
	public bool isKineamticToSet;

	private int elementsEnabledCount;

	public float CurrentTime {
		get;set;
	}

	private void Start() {
		if(sortType != SortType.none && elements.Length > 0) {
			Vector3 sortPoint = Vector3.zero;
			if(sortPointTransform != null) {
				sortPoint = sortPointTransform.position;
			} else {
				foreach(Transform t in elements) {
					sortPoint += t.position;
				}
				sortPoint /= elements.Length;
			}
			float[] distances = elements.Convert(x => (x.position - sortPoint).sqrMagnitude);
			Array.Sort(distances, elements);
			if(sortType == SortType.FurthestFirst) {
				Array.Reverse(elements);
			}
		}
	}

	private void FixedUpdate() {
		CurrentTime += Time.fixedDeltaTime;
		float progress = Mathf.Clamp01(progressInTime.Evaluate(CurrentTime));
		// With 10 elements and progress 0.35 this gives 3; the loop starts at the count already
		// handled, so each element is normally set only once.
		int elementsToEnableCount = (int)(elements.Length * progress);
		for(int i = elementsEnabledCount; i < elementsToEnableCount; i++) {
			Transform t = elements[i];
			if(t != null) {
				Rigidbody r = t.rigidbody;
				if(r != null) {
					r.isKinematic = isKineamticToSet;
					r.WakeUp();
				}
			}
		}
		// Max keeps the count from going back if the curve's value decreases.
		elementsEnabledCount = Mathf.Max(elementsEnabledCount, elementsToEnableCount);
	}
}
