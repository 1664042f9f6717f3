/*
 * At start, sets placement validity for each grid cell whose center lies inside the polyline
 * projected onto the XZ plane. The scan covers the cell rectangle between the cells at the min and
 * max corners of the polyline's bounds.
 */
using UnityEngine;

public class SetCellsInisdePolyLinePlacementValidityComponent : MonoBehaviour {

	public bool placementValidity;
	public PolyLineComponent polyLine;
	
	void Start() {

		Vector3[] aAbsPoints = polyLine.GetPositionsAbsolute();
		Vector2[] aPointsXZ = aAbsPoints.Convert(v => new Vector2(v.x, v.z));
		Bounds aBounds = MathUtils.CalculateBounds(aAbsPoints);

		Cell aMinCell;
		var terrainGrid = GameRoot.Instance.TerrainGrid;
		terrainGrid.GetCellAtPoint(aBounds.min, out aMinCell);
		Cell aMaxCell;
		terrainGrid.GetCellAtPoint(aBounds.max, out aMaxCell);
		for (int i = aMinCell.x; i <= aMaxCell.x; i++) {
			for (int j = aMinCell.z; j <= aMaxCell.z; j++) {
				Vector3 aCenterOfCell;
				if (terrainGrid.GetCellCenterPoint(new Cell(i, j), out aCenterOfCell)) {
					// Only the cell center is tested, so an edge cell that the polygon covers
					// partly keeps its validity unless its center is inside.
					if (MathUtils.IsPointInPolygon(aPointsXZ, new Vector2(aCenterOfCell.x, aCenterOfCell.z))) {
						GameRoot.Instance.PlacementGrid.SetPlacementValidityForCell(new Cell(i, j), this.placementValidity);
					}
				}
			}
		}
	}
}
