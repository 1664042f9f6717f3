/*
 * Stretches this object between two transforms every frame. It is placed at their midpoint, and
 * its local X scale is set to the span measured in the parent's space, with Y and Z reset to 1.
 */
using UnityEngine;
using System;

public class SliderRangeBarComponent : MonoBehaviour
{
	public Transform transformA;

	public Transform transformB;

	public void Awake()
	{
		if (transformA == null)
		{
			throw new NullReferenceException("transformA");
		}

		if (transformB == null)
		{
			throw new NullReferenceException("transformB");
		}
	}

	private void Start()
	{
		UpdateSliderRangeBar();
	}
	
	private void Update()
	{
		UpdateSliderRangeBar();
	}

	private void UpdateSliderRangeBar()
	{
		Vector3 spanVector = transformB.transform.position - transformA.transform.position;
		transform.position = transformA.position + spanVector * 0.5f;

		// Requires a parent. The Vector3 becomes a Vector4 with w = 0, so the parent's translation
		// is ignored; a 4-unit world span under a parent scaled by 2 gives an X scale of 2.
		Vector3 localSpanVector = transform.parent.worldToLocalMatrix * spanVector;
		Vector3 localScale = Vector3.one;
		localScale.x = localSpanVector.x;
		transform.localScale = localScale;
	}
}
