/*
 * At start, sets walkability for each grid cell whose center lies inside the polyline's XZ
 * projection, scanning the cell rectangle spanned by the polyline's bounds. If any cell was set,
 * the movement grid's areas are updated once at the end.
 */
using UnityEngine;

public class SetCellsInsidePolylineWalkabilityComponent : MonoBehaviour {

    public bool walkability;
    public bool setAsBaseWalkability;
    public PolyLineComponent polyLine;

    void Start() {

        if (this.polyLine == null) {
            throw new System.NullReferenceException("polyLine");
        }

        Vector3[] aAbsPoints = polyLine.GetPositionsAbsolute();
        Vector2[] aPointsXZ = aAbsPoints.Convert(v => new Vector2(v.x, v.z));
        Bounds aBounds = MathUtils.CalculateBounds(aAbsPoints);

        Cell aMinCell;
        var terrainGrid = GameRoot.Instance.TerrainGrid;
        terrainGrid.GetCellAtPoint(aBounds.min, out aMinCell);
        Cell aMaxCell;
        terrainGrid.GetCellAtPoint(aBounds.max, out aMaxCell);

        // The flag lets areas be recomputed once after the whole scan instead of once per cell. A
        // polyline that covers no cell center skips the update.
        bool aSetCell = false;
        for (int i = aMinCell.x; i <= aMaxCell.x; i++) {
            for (int j = aMinCell.z; j <= aMaxCell.z; j++) {
                Vector3 aCenterOfCell;
                if (terrainGrid.GetCellCenterPoint(new Cell(i, j), out aCenterOfCell)) {
                    if (MathUtils.IsPointInPolygon(aPointsXZ, new Vector2(aCenterOfCell.x, aCenterOfCell.z))) {
                        aSetCell = true;
                        // setAsBaseWalkability is passed through to the movement grid together
                        // with the value.
                        GameRoot.Instance.MovementGrid.SetWalkability(new Cell(i, j), this.walkability, this.setAsBaseWalkability, false);
                    }
                }
            }
        }

        if (aSetCell) {
            GameRoot.Instance.MovementGrid.UpdateAreas();
        }
    }
}
