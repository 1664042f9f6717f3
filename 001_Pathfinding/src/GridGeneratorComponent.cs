/*
 * Builds the terrain grid once, in Awake, from the geometry of the first A* graph, so that its
 * cells line up with the pathfinding nodes, and then broadcasts the grid as created. Cell size,
 * resolution and anchor are read from the GridGraph. The ray, layer and erosion settings from the
 * inspector are handed to the TerrainGrid constructor unchanged. GetGrid returns null until Awake
 * has run.
 */
using UnityEngine;

public class GridGeneratorComponent : MonoBehaviour {

    private TerrainGrid grid;

    public LayerMask targetLayers = 1 << 0;
    public Vector3 rayDirection = new Vector3(0.0f, -1.0f, 0.0f);
    public float rayDistance = 200.0f;
    public Vector3 rayOriginShift = new Vector3(0.0f, 200.0f, 0.0f);

    public float maxCellCornersYDifference = 1.0f;

    public int erodeRaysResolution = 2;
    public float erodeMaxNeighbourCellYDownslopeDifference = 1.5f;
    public bool erodeOrthogonalCheck = true;
    public bool erodeDiagonalCheck = true;

    #region MonoBehaviour implementation

    private void Awake() {
        // Only graph index 0 is read, and it must be a GridGraph, otherwise the scene setup is
        // rejected with an exception.
        Pathfinding.GridGraph gridGraph = AstarPath.active.graphs[0] as Pathfinding.GridGraph;
        if(gridGraph == null) {
            throw new GameException("Missing GridGraph on AstarPath.active.graphs");
        }
        float cellSize = gridGraph.nodeSize;
        int xRes = gridGraph.width;
        // The depth is derived from the node count instead of being read directly, so the node
        // array must fill whole rows of `width`.
        int zRes = gridGraph.nodes.Length / xRes;
        Vector3 pathFinderOriginPoint = AstarPath.active.gameObject.transform.position;
        // The anchor is the graph's world centre minus half its extent, raised by rayOriginShift.
        // For example, a 100×80 graph with cell size 2, centred at the origin, with the default
        // shift gives (-100, 200, -80).
        Vector3 gridAnchor = rayOriginShift + (pathFinderOriginPoint + gridGraph.center) - new Vector3(xRes * cellSize / 2.0f, 0.0f, zRes * cellSize / 2.0f);

        TerrainGrid.TerrainGridGenerationData data = new TerrainGrid.TerrainGridGenerationData {
            gridAnchor = gridAnchor,
            cellSize = cellSize,
            xRes = xRes,
            zRes = zRes,
            rayDirection = rayDirection,
            rayDistance = rayDistance,
            layers = targetLayers,
            maxCellCornersYDifference = maxCellCornersYDifference,
            erodeRaysResolution = erodeRaysResolution,
            erodeMaxNeighbourCellYDownslopeDifference = erodeMaxNeighbourCellYDownslopeDifference,
            erodeOrthogonalCheck = erodeOrthogonalCheck,
            erodeDiagonalCheck = erodeDiagonalCheck
        };
        grid = new TerrainGrid(data);

        Messenger.Broadcast<CreationMessage<TerrainGrid>>(MessangerMessage.GridCreated, new CreationMessage<TerrainGrid>(MessangerMessage.GridCreated, grid));
    }

    #endregion

    public TerrainGrid GetGrid() {
        return grid;
    }
}
