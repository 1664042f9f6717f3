/*
 * Shifts every structure whose position lies inside a polyline area. On Start it tests each
 * structure's Position, in x and z, against the polygon and records the matching GameObject
 * transforms and their starting positions. Each fixed step places them at their start position
 * plus shift times the curve value, and the component disables itself once the last key time is
 * reached.
 */
using System.Collections.ObjectModel;
using UnityEngine;

public class MoveAllStructuresInsidePolylineComponent : MonoBehaviour
{
	public PolyLineComponent polyLine;
	public AnimationCurve shiftProgress = AnimationCurve.Linear(0, 0, 3, 1);
	public Vector3 shift = new Vector3(50, 0, 0);

	Vector3[] StructuresBasePositions { get; set; }
	Transform[] StructuresTransforms { get; set; }
	float CurrentTime { get; set; }

	void Start()
	{
		var positions = polyLine.GetPositionsAbsolute();
		var positionsV2 = positions.Convert(v => new Vector2(v.x, v.z));

		ReadOnlyCollection<IStructure> collection = GameRoot.Instance.StructuresCollection.GetStructuresCollection();
		// The test uses the structure's reported Position, while the transform is what gets moved.
		IStructure[] structures = collection.ToArray(s => MathUtils.IsPointInPolygon(positionsV2, new Vector2(s.Position.x, s.Position.z)));
		Transform[] structuresTransforms = structures.Convert(x => x.GameObject.transform);

		StructuresTransforms = structuresTransforms;
		StructuresBasePositions = StructuresTransforms.Convert(x => x.position);
	}
	void FixedUpdate()
	{
		CurrentTime += Time.fixedDeltaTime;

		for (int i = 0; i < StructuresTransforms.Length; i++)
		{
			if (StructuresTransforms[i] != null)
			{
				// With the default linear curve from 0 to 1 over 3 seconds and a shift of (50, 0,
				// 0), each structure sits 25 units further along x at 1.5 seconds.
				StructuresTransforms[i].position = StructuresBasePositions[i] + shift * shiftProgress.Evaluate(CurrentTime);
			}
		}

		// Once disabled, the structures stay at their start position plus the full shift.
		if (CurrentTime >= shiftProgress.keys.Last().time)
		{
			enabled = false;
		}
	}
}
