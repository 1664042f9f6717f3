/*
 * Marks the grid cells under this object's collider as invalid terrain and unwalkable, and
 * restores them when the object is destroyed. Start maps the corners of the collider bounds to
 * cells and walks the whole rectangle of cells between them. When detailedCheck is on, it keeps
 * only cells where downward probe rays inside the cell hit the collider. Each kept cell's earlier
 * terrain state is saved at the same index in a parallel list, so OnDestroy can restore it. Both
 * Start and OnDestroy end by asking the movement grid to recompute its areas.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Makes grid cells occupied by components attached to objects' with <see cref="Collider"/> unwalkable.
/// </summary>
/// <seealso cref="StructuresGridMainComponent"/>
/// <seealso cref="StructureComponent"/>
public class UnwalkableObjectComponent : MonoBehaviour
{
    #region Instance fields

    public bool detailedCheck = true;

    /// <summary>
    /// This is the number of probes per side of a cell: 10 gives 10 × 10 = 100 rays per cell.
    /// </summary>
    public int detailedCheckProbesResolutionPerCell = 10;

    /// <summary>
    /// This margin is added above the collider's top so each probe starts just above it.
    /// </summary>
    public float detailedCheckYMargin = 0.01f;

    #endregion

    #region Properties

    /// <summary>
    /// Index i here matches index i of UnderlyingCellsBaseValidity.
    /// </summary>
    private List<Cell> UnderlyingCells { get; set; }

    private List<CellState> UnderlyingCellsBaseValidity { get; set; }

    #endregion

    #region Unity callbacks

    private void Start()
    {
        if (collider == null)
        {
            throw new GameException("UnwalkableObjectComponent can be placed only on objects with colliders.");
        }

        var bounds = collider.bounds;
        var minBound = bounds.min;
        var maxBound = bounds.max;

        Cell minCell, maxCell;

        // Both bound corners must fall on the terrain grid. If they do not, Start throws before
        // any cell is changed.
        if (!GameRoot.Instance.TerrainGrid.GetCellAtPoint(minBound, out minCell))
        {
            throw new GameException("Cannot get corner cell (min) for object!");
        }

        if (!GameRoot.Instance.TerrainGrid.GetCellAtPoint(maxBound, out maxCell))
        {
            throw new GameException("Cannot get corner cell (max) for object!");
        }

        // This sets capacity only. Both loops include their end cells, so the list can grow past
        // it: cells (2,3) to (4,5) give a capacity of 4 but up to 9 cells.
        UnderlyingCells = new List<Cell>((maxCell.x - minCell.x) * (maxCell.z - minCell.z));

        var movementGrid = GameRoot.Instance.MovementGrid;
        var terrainGrid = GameRoot.Instance.TerrainGrid;

        for (int x = minCell.x; x <= maxCell.x; x++)
        {
            for (int z = minCell.z; z <= maxCell.z; z++)
            {
                var cell = new Cell(x, z);

                if (detailedCheck)
                {
                    // Each probe runs from just above the collider's top down to its bottom.
                    if (HasDetailedCellCheckHitCollider(
                        collider,
                        terrainGrid,
                        cell,
                        detailedCheckProbesResolutionPerCell,
                        maxBound.y + detailedCheckYMargin,
                        minBound.y))
                    {
                        UnderlyingCells.Add(cell);
                    }
                }
                else
                {
                    UnderlyingCells.Add(cell);
                }
            }
        }

        UnderlyingCellsBaseValidity = new List<CellState>(UnderlyingCells.Capacity);

        foreach (var cell in UnderlyingCells)
        {
            // The state is read before it is overwritten with Invalid, so the saved value is the
            // cell's earlier state.
            UnderlyingCellsBaseValidity.Add(terrainGrid.GetCellState(cell));
            terrainGrid.SetCellValidity(cell, CellState.Invalid);
            movementGrid.SetWalkability(cell, false, false, false);
        }

        // Areas are recomputed once after all cells change, not once per cell.
        movementGrid.UpdateAreas();
    }

    #endregion

    /// <summary>
    /// Methods checks whether collider hits terrain grid cell at specified resolution.
    /// </summary>
    /// <param name="collider">Collider.</param>
    /// <param name="terrainGrid">Terrain grid.</param>
    /// <param name="cell">Grid cell.</param>
    /// <param name="checkResolution">Check resolution.</param>
    /// <param name="rayMaxY">Max y of the ray.</param>
    /// <param name="rayMinY">Min y of the ray.</param>
    /// <returns><c>true</c>, if cell hit collider, <c>false</c> otherwise.</returns>
    private bool HasDetailedCellCheckHitCollider(
        Collider collider,
        TerrainGrid terrainGrid,
        Cell cell,
        int checkResolution,
        float rayMaxY,
        float rayMinY)
    {
        var cellMinCorner = terrainGrid.GetCellCorner(cell, false, false);
        var cellMaxCorner = terrainGrid.GetCellCorner(cell, true, true);

        // Only the direction is fixed here. The origin is replaced for every probe.
        Ray probeRay = new Ray(new Vector3(0f, 0f, 0f), Vector3.down);
        RaycastHit hit; // unused but required by Raycast

        float rayLength = rayMaxY - rayMinY;

        for (int i = 0; i < checkResolution; i++)
        {
            // The lerp factor runs from 0 to (n−1)/n, so probes start on the min corner and never
            // reach the max edge. With a resolution of 10, samples fall at 0, 0.1, … 0.9 of the
            // cell width.
            float lerpX = (float)i / checkResolution;
            float x = cellMinCorner.x * (1f - lerpX) + cellMaxCorner.x * (lerpX);

            for (int j = 0; j < checkResolution; j++)
            {
                float lerpZ = (float)j / checkResolution;
                float z = cellMinCorner.z * (1f - lerpZ) + cellMaxCorner.z * (lerpZ);

                probeRay.origin = new Vector3(x, rayMaxY, z);

                // The first ray that hits the collider ends the check with true.
                if (collider.Raycast(probeRay, out hit, rayLength))
                {
                    return true;
                }
            }
        }

        return false;
    }

    #region Unity callbacks

    private void OnDestroy()
    {
        var movementGrid = GameRoot.Instance.MovementGrid;
        var terrainGrid = GameRoot.Instance.TerrainGrid;

        // The two lists are walked in step so each cell gets back its own saved validity and has
        // its walkability released.
        for (int i = 0; i < UnderlyingCells.Count; i++)
        {
            var cell = UnderlyingCells[i];
            var validity = UnderlyingCellsBaseValidity[i];

            terrainGrid.SetCellValidity(cell, validity);
            movementGrid.ReleaseWalkability(cell, false);
        }

        movementGrid.UpdateAreas();
    }

    #endregion
}
