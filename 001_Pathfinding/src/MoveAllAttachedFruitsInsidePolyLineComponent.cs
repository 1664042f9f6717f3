/*
 * Shifts loose fruits inside a polyline area over time. On Start it picks bio fruits that are
 * neither collectible nor carried and that have a rigidbody whose ground position lies inside the
 * polyline polygon. It records their transforms and starting positions. Each fixed step then
 * places them at their start position plus shift scaled by the curve, and disables itself after
 * the curve's last key time.
 */
using UnityEngine;

public class MoveAllAttachedFruitsInsidePolyLineComponent : MonoBehaviour
{
	public PolyLineComponent polyLine;
	public AnimationCurve shiftProgress = AnimationCurve.Linear(0, 0, 3, 1);
	public Vector3 shift = new Vector3(50, 0, 0);

	Vector3[] ObjectsBasePositions { get; set; }
	Transform[] ObjectsTransforms { get; set; }
	float CurrentTime { get; set; }

	void Start()
	{
		var positions = polyLine.GetPositionsAbsolute();
		// Drops height so that the inside test works on the ground plane using x and z.
		var positionsV2 = positions.Convert(v => new Vector2(v.x, v.z));

		IFruit[] fruits = GameRoot.Instance.ObjectsManager.FruitsManager.BioFruits.ToArray(f => 
			!f.IsCollectible &&
			!f.IsCarried &&
			f.Rigidbody != null &&
			MathUtils.IsPointInPolygon(positionsV2, new Vector2(f.Rigidbody.position.x, f.Rigidbody.position.z))
		);
		var objectsTransforms = fruits.Convert(x => x.Rigidbody.transform);

		ObjectsTransforms = objectsTransforms;
		ObjectsBasePositions = ObjectsTransforms.Convert(x => x.position);
	}
	void FixedUpdate()
	{
		CurrentTime += Time.fixedDeltaTime;

		for (int i = 0; i < ObjectsTransforms.Length; i++)
		{
			if (ObjectsTransforms[i] != null)
			{
				// Each position is computed from the recorded start rather than added step by
				// step, so nothing drifts; destroyed fruits compare equal to null and are skipped.
				ObjectsTransforms[i].position = ObjectsBasePositions[i] + shift * shiftProgress.Evaluate(CurrentTime);
			}
		}

		// The final step can use a curve time slightly past the last key, where the curve holds
		// its end value.
		if (CurrentTime >= shiftProgress.keys.Last().time)
		{
			enabled = false;
		}
	}
}
