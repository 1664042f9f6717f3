/*
 * Marks terrain cells unusable where the pathfinding graph says they cannot be walked. In Start,
 * it applies every active GraphUpdateScene below this object and flushes the A* updates, so
 * walkability is current before it is read. It then scans every grid cell and sets those that are
 * unwalkable but still valid to Invalid. Cells that are already invalid are left untouched.
 */
using UnityEngine;
using Pathfinding;
using System.Collections.Generic;

public class IncludeUnwalkableCellsInTerrainGridComponent : MonoBehaviour {

    #region MonoBehaviour implementation

    private void Start() {
        GameRoot gameRoot = GameRoot.Instance;
        TerrainGrid terrainGrid = gameRoot.TerrainGrid;
        MovementGrid movementGrid = gameRoot.MovementGrid;
        int gridXRes = terrainGrid.gridData.xRes;
        int gridZRes = terrainGrid.gridData.zRes;
        
        List<GraphUpdateScene> graphUpdateScenes = ObjectUtils.FindComponentsDown<GraphUpdateScene>(transform);
        foreach(var graphUpdateScene in graphUpdateScenes) {
            // Inactive scene updates are skipped, so disabled obstacles do not block cells.
            if(graphUpdateScene.gameObject.activeInHierarchy) {
                graphUpdateScene.Apply();
            }
        }
        AstarPath.active.FlushGraphUpdates();

        for(int z = 0; z < gridZRes; z++) {
            for(int x = 0; x < gridXRes; x++) {

                if(!movementGrid.IsWalkable(x, z) && terrainGrid.IsCellValid(x, z)) {
                    terrainGrid.SetCellValidity(x, z, CellState.Invalid);
                }
            }
        }
    }

    #endregion
}
