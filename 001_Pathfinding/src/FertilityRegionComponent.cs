/*
 * Sets FertilityRatio on fruit-plant structures whose cell centre lies inside a polygon region.
 * Start applies it to the structures that already exist and subscribes to structure-added messages
 * for later ones; OnDestroy unsubscribes.
 */
using UnityEngine;

public class FertilityRegionComponent : MonoBehaviour {
	public PolyLineComponent polyLine;
	public float fertilityRatioInRegion = 1.0f;

	// Use this for initialization
	private void Start () {
		Messenger.AddListener<StructureAddedMessage>(MessangerMessage.StructureAdded, Messanger_StructureAdded);

		Vector3[] polyLineVector 	= polyLine.GetPositionsAbsolute();
		Vector2[] boundsVector 		= polyLineVector.Convert(v => new Vector2(v.x, v.z));
		Bounds regionBounds 		= MathUtils.CalculateBounds(polyLineVector);
		// A structure is kept only if it has a FruitPlantComponent below it and its cell is inside
		// the region.
		IStructure[] structureInRegion = GameRoot.Instance.StructuresCollection.FindStructures<IStructure>(x => {
				return ObjectUtils.FindComponentDown<FruitPlantComponent>(x.GameObject.transform) != null
					&& IsCellInsideRegion(x.Cell);
			}
		);

		foreach(IStructure structure in structureInRegion) {
			FruitPlantComponent fruitPlant = ObjectUtils.FindComponentDown<FruitPlantComponent>(structure.GameObject.transform);
			fruitPlant.FertilityRatio = this.fertilityRatioInRegion;
		}
	}

	/// <summary>
	/// Checks the bounding box first, then the polygon on XZ. y is set to the bounds centre so that
	/// the cell's height cannot exclude it. The polyline is recomputed on each call.
	/// </summary>
	private bool IsCellInsideRegion(Cell cell) {
		Vector3[] polyLineVector = polyLine.GetPositionsAbsolute();
		Bounds regionBounds = MathUtils.CalculateBounds(polyLineVector);

		Vector3 cellPosition	= GameRoot.Instance.TerrainGrid.GetCellCenterXZ(cell);
		cellPosition.y = regionBounds.center.y;
		if(regionBounds.Contains(cellPosition)) {
			Vector2[] boundsVector 		= polyLineVector.Convert(v => new Vector2(v.x, v.z));
			return MathUtils.IsPointInPolygon(boundsVector, new Vector2(cellPosition.x, cellPosition.z));
		}
		return false;
	}

	private void OnDestroy () {
		Messenger.RemoveListener<StructureAddedMessage>(MessangerMessage.StructureAdded, Messanger_StructureAdded);
	}

	private void Messanger_StructureAdded (StructureAddedMessage message)
	{
		FruitPlantComponent fruitPlant = ObjectUtils.FindComponentDown<FruitPlantComponent>(message.Structure.GameObject.transform);
		// Structures without a fruit plant, or outside the region, keep their ratio.
		if(fruitPlant != null && IsCellInsideRegion(message.Structure.Cell)) {
			fruitPlant.FertilityRatio = this.fertilityRatioInRegion;
		}
	}
}
