/*
 * Offsets this object from the position and rotation it had in Awake by a weighted sum of
 * ISimpleValueComponent values. The sum is recomputed in Start and whenever any source raises
 * ValueChanged. Each source adds its value times its position multiplier and its value times its
 * rotation multiplier.
 */
using System;
using UnityEngine;

public class SimpleValueBasedTransformChangeComponent : MonoBehaviour
{
	public InfluenceTransformData[] influenceTransformData;

	private Vector3 initialPosition;

	private Vector3 initialEuler;

	private void Awake()
	{
		initialPosition = transform.position;
		initialEuler = transform.eulerAngles;
	}

	private void Start()
	{
		if (influenceTransformData != null)
		{
			foreach (InfluenceTransformData data in influenceTransformData)
			{
				if (data.simpleValueComponent == null)
				{
					continue;
				}

				data.simpleValueComponent.ValueChanged += SimpleValueComponent_ValueChanged;
			}
		}

		UpdateTransform();
	}

	private void SimpleValueComponent_ValueChanged(object sender, EventArgs e)
	{
		UpdateTransform();
	}

	private void UpdateTransform()
	{
		Vector3 positionSum = Vector3.zero;
		Vector3 rotationSum = Vector3.zero;

		foreach (InfluenceTransformData data in influenceTransformData)
		{
			if (data == null || data.simpleValueComponent == null)
			{
				continue;
			}

			// An unboxing cast, so the source must return a boxed float; any other type throws
			// InvalidCastException.
			float value = (float)data.simpleValueComponent.GetValue();

			if (data.positionMultiplier != Vector3.zero)
			{
				positionSum += data.positionMultiplier * value;
			}

			if (data.rotationMultiplier != Vector3.zero)
			{
				rotationSum += data.rotationMultiplier * value;
			}
		}

		// For example, an initial position of (0,1,0), a multiplier of (2,0,0) and a value of 0.5
		// give (1,1,0).
		transform.position = initialPosition + positionSum;
		transform.eulerAngles = initialEuler + rotationSum;
	}

	[Serializable]
	public class InfluenceTransformData
	{
		public ISimpleValueComponent simpleValueComponent;

		public Vector3 positionMultiplier = Vector3.zero;

		public Vector3 rotationMultiplier = Vector3.zero;
	}
}
