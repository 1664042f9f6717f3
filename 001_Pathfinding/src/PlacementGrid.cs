/*
 * Tracks, for every cell of a terrain grid, which structure occupies it and a separate flag saying
 * whether placement is allowed there. Both arrays get the terrain grid's xRes by zRes size at
 * construction. Footprint queries map each set entry of a placement mask to the grid cell (cell
 * minus the mask's local pivot plus the entry index). They reject footprints that leave the grid,
 * hit an occupied cell or hit a disallowed one. AddStructure and RemoveStructure write and clear a
 * structure's occupied cells. IncludePlacementInValidityMask marks blocked mask entries Invalid so
 * the mask can be combined with terrain checks.
 */
using System;
using UnityEngine;

public class PlacementGrid {
    /// <summary>
    /// Indexed [x, z]. Each entry is the structure covering that cell, or null when free.
    /// Overlapping placements are not rejected: the later structure overwrites the entry.
    /// </summary>
    private IStructure[,] placementOccupied;
    /// <summary>
    /// Placement permission is kept apart from terrain validity. Every cell starts allowed, and
    /// only SetPlacementValidityForCell changes it.
    /// </summary>
    private bool[,] cellsValidityForPlacement;

    public PlacementGrid(TerrainGrid grid) {
        placementOccupied = new IStructure[grid.gridData.xRes, grid.gridData.zRes];
        cellsValidityForPlacement = new bool[grid.gridData.xRes, grid.gridData.zRes];
        for (int z = 0; z < placementOccupied.GetLength(1); z++) {
            for (int x = 0; x < placementOccupied.GetLength(0); x++) {
                placementOccupied[x, z] = null;
                cellsValidityForPlacement[x, z] = true;
            }
        }
    }

    #region selection
    public bool IsPlacementNotOccupied(IStructurePrebuildData prebuildData, Cell cell, StructureOrientation structureOrientation) {
        // The base mask with margin is rotated to the requested orientation before testing, so one
        // set of prebuild data serves every orientation.
        var oMask = ValidityMaskUtils.RotateValidityMask(prebuildData.BasePlacementMaskWithMargin, structureOrientation);
        return IsPlacementNotOccupied(cell, oMask);
    }
    public bool IsPlacementNotOccupied(Cell cell, ValidityMask placementMask) {
        bool[,] oMask = ValidityMaskUtils.CellStateMaskToBoolMask(placementMask.mask, true, false, false);
        return IsPlacementNotOccupied(cell, oMask, placementMask.localPivotCell);
    }
    /// <summary>
    /// Returns false at the first set mask entry that maps outside the grid or onto an occupied
    /// cell. False entries are ignored, so an all-false mask yields true. Example: cell (10, 5),
    /// pivot (1, 1) and mask entry (0, 2) test grid cell (9, 6).
    /// </summary>
    public bool IsPlacementNotOccupied(Cell cell, bool[,] placementMask, Cell localPivotCell) {
        for (int z = 0; z < placementMask.GetLength(1); z++) {
            for (int x = 0; x < placementMask.GetLength(0); x++) {
                if (!placementMask[x, z]) {
                    continue;
                }
                var mCell = new Cell(cell.x - localPivotCell.x + x, cell.z - localPivotCell.z + z);
                if (mCell.x < 0 || mCell.x >= placementOccupied.GetLength(0)) {
                    return false;
                }
                if (mCell.z < 0 || mCell.z >= placementOccupied.GetLength(1)) {
                    return false;
                }
                if (placementOccupied[mCell.x, mCell.z] != null) {
                    return false;
                }
            }
        }
        return true;
    }
    public bool IsPlacementRegionValid(IStructurePrebuildData prebuildData, Cell cell, StructureOrientation structureOrientation) {
        var oMask = ValidityMaskUtils.RotateValidityMask(prebuildData.BasePlacementMaskWithMargin, structureOrientation);
        return IsPlacementRegionValid(cell, oMask);
    }
    public bool IsPlacementRegionValid(Cell cell, ValidityMask placementMask) {
        bool[,] oMask = ValidityMaskUtils.CellStateMaskToBoolMask(placementMask.mask, true, false, false);
        return IsPlacementRegionValid(cell, oMask, placementMask.localPivotCell);
    }
    /// <summary>
    /// Uses the same mapping and bounds rule as IsPlacementNotOccupied but tests the permission
    /// flags instead of occupancy, so occupied cells can still pass here.
    /// </summary>
    public bool IsPlacementRegionValid(Cell cell, bool[,] placementMask, Cell localPivotCell) {
        for (int z = 0; z < placementMask.GetLength(1); z++) {
            for (int x = 0; x < placementMask.GetLength(0); x++) {
                if (!placementMask[x, z]) {
                    continue;
                }
                var mCell = new Cell(cell.x - localPivotCell.x + x, cell.z - localPivotCell.z + z);
                if (mCell.x < 0 || mCell.x >= placementOccupied.GetLength(0)) {
                    return false;
                }
                if (mCell.z < 0 || mCell.z >= placementOccupied.GetLength(1)) {
                    return false;
                }
                if (!cellsValidityForPlacement[mCell.x, mCell.z]) {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// This accessor, the setter and GetStructureAt do no bounds checking, so a cell outside the
    /// grid throws IndexOutOfRangeException from the array access.
    /// </summary>
    public bool GetPlacementValidityForCell(Cell cell) {
        return cellsValidityForPlacement[cell.x, cell.z];
    }
    public void SetPlacementValidityForCell(Cell cell, bool validity) {
        cellsValidityForPlacement[cell.x, cell.z] = validity;
    }

    public IStructure GetStructureAt(Cell cell) {
        return placementOccupied[cell.x, cell.z];
    }
    #endregion

    #region updating
    /// <summary>
    /// Out-of-range cells throw. An already occupied cell only logs an error and is then
    /// overwritten with the new structure.
    /// </summary>
    public void SetSingleCell(IStructure structure, Cell cell) {
        if (cell.x < 0 || cell.x >= placementOccupied.GetLength(0)) {
            throw new ArgumentOutOfRangeException("cell.x");
        }
        if (cell.z < 0 || cell.z >= placementOccupied.GetLength(1)) {
            throw new ArgumentOutOfRangeException("cell.z");
        }
        if (placementOccupied[cell.x, cell.z] != null) {
            IStructure i = placementOccupied[cell.x, cell.z];
            Debug.LogError("Intersecting placement. Structure (" + structure.GameObject.name + ")[" + structure.Cell + "] with (" + i.GameObject.name + ")[" + i.Cell + "]. Intersected at cell " + cell);
        }
        placementOccupied[cell.x, cell.z] = structure;
    }

    /// <summary>
    /// Adds a building to this grid and sets its placement cell, while marking the occupied cells of the building.
    /// </summary>
    public void AddStructure(IStructure structure, Cell cell) {
        // An already placed structure is rejected with GameException before any state changes.
        if (structure.IsPlaced) {
            throw new GameException("Strcture already placed!");
        }

        // The placement cell is set before OccupiedCells is enumerated. It stays set even if the
        // loop below logs intersections.
        structure.SetPlacementData(cell);

        // Occupied cells outside the grid are skipped silently, so a structure partly off the grid
        // is still added. An intersection is only logged, and the cell is handed to this
        // structure.
        foreach (Cell c in structure.OccupiedCells) {
            if (c.x < 0 || c.x >= placementOccupied.GetLength(0)) {
                continue;
            }
            if (c.z < 0 || c.z >= placementOccupied.GetLength(1)) {
                continue;
            }
            if (placementOccupied[c.x, c.z] != null) {
                IStructure i = placementOccupied[c.x, c.z];
                Debug.LogError("Intersecting placement. Structure (" + structure.GameObject.name + ")[" + structure.Cell + "] with (" + i.GameObject.name + ")[" + i.Cell + "]. Intersected at cell " + c);
            }
            placementOccupied[c.x, c.z] = structure;
        }
    }

    /// <summary>
    /// Clears every in-grid occupied cell of the structure, even one recorded for another structure
    /// (that case is only logged). Removing a structure that an intersecting one overwrote
    /// therefore also frees that other structure's cell.
    /// </summary>
    public void RemoveStructure(IStructure structure) {
        foreach (Cell c in structure.OccupiedCells) {
            if (c.x < 0 || c.x >= placementOccupied.GetLength(0)) {
                continue;
            }
            if (c.z < 0 || c.z >= placementOccupied.GetLength(1)) {
                continue;
            }
            if (placementOccupied[c.x, c.z] != structure) {
                Debug.LogError("Trying to remove structure (" + structure.Name + ") from not it's cell " + c);
            }
            placementOccupied[c.x, c.z] = null;
        }
        // Placement data is cleared only after the loop has finished reading OccupiedCells.
        structure.ClearPlacementData();
    }
    #endregion

    #region validity

    /// <summary>
    /// Modifies the caller's mask in place and only ever downgrades. A non-Unused entry becomes
    /// Invalid when its grid cell is off the grid, occupied or not allowed, and otherwise keeps its
    /// current state. Unused entries are never touched.
    /// </summary>
    public void IncludePlacementInValidityMask(Cell cell, ValidityMask currentMask) {
        Cell pivot = currentMask.localPivotCell;
        CellState[,] cs = currentMask.mask;
        for (int z = 0; z < cs.GetLength(1); z++) {
            for (int x = 0; x < cs.GetLength(0); x++) {
                if (cs[x, z] == CellState.Unused) {
                    continue;
                }
                Cell c = new Cell(cell.x - pivot.x + x, cell.z - pivot.z + z);
                if (c.x < 0 || c.x >= placementOccupied.GetLength(0)) {
                    cs[x, z] = CellState.Invalid;
                    continue;
                }
                if (c.z < 0 || c.z >= placementOccupied.GetLength(1)) {
                    cs[x, z] = CellState.Invalid;
                    continue;
                }
                if (placementOccupied[c.x, c.z] != null || !cellsValidityForPlacement[c.x, c.z]) {
                    cs[x, z] = CellState.Invalid;
                    continue;
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Draws a 10-unit vertical line up from the terrain-following center of each occupied cell.
    /// Cells the terrain grid reports as unused are skipped even when occupied. The occupancy array
    /// is indexed with this grid's resolution, so it must match the one used at construction.
    /// </summary>
    public void DrawGizoms(TerrainGrid grid) {
        int xRes = grid.gridData.xRes;
        int zRes = grid.gridData.zRes;
        for (int z = 0; z < zRes; z++) {
            for (int x = 0; x < xRes; x++) {                
                Vector3 pt;
                if (grid.GetCellCenterPoint(new Cell(x, z), out pt)) {
                    if (placementOccupied[x, z] != null) {
                        Gizmos.DrawLine(pt, pt + new Vector3(0, 10, 0));
                    }
                }
            }
        }
    }
}
