/*
 * Moves this object at Start, keeping its height, to the middle grid cell's center minus half a
 * cell in X and Z; for example, with xRes 9 the cell index is 4.
 */
using UnityEngine;

public class GridProjectorComponent : MonoBehaviour {

    private void Start() {

        int x = GameRoot.Instance.TerrainGrid.gridData.xRes / 2;
        int z = GameRoot.Instance.TerrainGrid.gridData.zRes / 2;

        Vector3 cellCenter = GameRoot.Instance.TerrainGrid.GetCellCenterXZ(new Cell(x, z));

        Vector3 offset = new Vector3(1.0f, 0.0f, 1.0f) * GameRoot.Instance.TerrainGrid.gridData.cellSize * 0.5f;
        cellCenter -= offset;

        cellCenter.y = transform.position.y;

        transform.position = cellCenter;
    }
}
