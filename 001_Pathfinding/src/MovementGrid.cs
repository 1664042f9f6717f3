/*
 * Wraps the first A* grid graph as a cell-indexed walkability layer. It keeps a snapshot of every
 * node's starting walkability and tag so structure footprints can be applied and later undone. The
 * constructor takes that snapshot and reconciles it with the terrain grid's cell validity.
 * Structures block nodes through their unwalkable mask and retag nodes through their walkable
 * mask; release restores snapshot values for the same masked cells. Every change goes through a
 * one-cell graph update object, and each mask-based change that runs ends with a flood fill so
 * area connectivity stays current. Queries index nodes as z*Width+x and treat out-of-grid cells as
 * unwalkable.
 */
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

/// <summary>
/// Movement grid describe whether we can move to the cell.
/// </summary>
public class MovementGrid
{
    /// <summary>
    /// Snapshots indexed [x, z] holding each node's walkability and tag before structures change
    /// them, with invalid terrain cells already marked blocked by the constructor.
    /// </summary>
    private bool[,] baseWalkability;
    private uint[,] baseNodeTags;

    private TerrainGrid grid;

    public MovementGrid(TerrainGrid grid)
    {
        this.grid = grid;

        var gridGraph = AstarPath.active.graphs[0] as GridGraph;
        this.Width = gridGraph.width;
        // Nodes are read row by row at index row*Width+col, so Height is the node count divided by
        // Width: 2500 nodes at width 50 give 50 rows.
        this.Height = gridGraph.nodes.Length / Width;
        baseWalkability = new bool[Width, Height];
        baseNodeTags = new uint[Width, Height];

        for (int row = 0; row < Height; row++)
        {
            for (int col = 0; col < Width; col++)
            {
                baseWalkability[col, row] = gridGraph.nodes[row * Width + col].Walkable;
                baseNodeTags[col, row] = gridGraph.nodes[row * Width + col].Tag;

                // Terrain and graph are reconciled both ways. A blocked node invalidates its
                // terrain cell. An invalid terrain cell blocks its node and records that as base
                // walkability, so releasing a structure will not reopen it. Area updates wait for
                // a single flood fill after the loop.
                bool walkability = GetNode(col, row).Walkable;
                bool cellValidity = grid.IsCellValid(col, row);
                if (!walkability && cellValidity)
                {
                    grid.SetCellValidity(col, row, CellState.Invalid);
                }

                if (walkability && !cellValidity)
                {
                    SetWalkability(new Cell(col, row), false, true, false);
                }
            }
        }

        UpdateAreas();
    }

    public int Width { get; protected set; }

    public int Height { get; protected set; }

    /// <summary>
    /// Recomputes the graph's connected areas, and does nothing when no AstarPath instance is
    /// active.
    /// </summary>
    public void UpdateAreas()
    {
        if (AstarPath.active != null)
        {
            AstarPath.active.FloodFill();
        }
    }

    public void SetWalkability(IStructure structure)
    {
        if (!structure.IsPlaced)
        {
            throw new GameException("Cannot set walkability, structure not placed!");
        }

        // Cells marked Valid in the unwalkable mask become blocked. Cells marked Valid in the
        // walkable mask receive the prebuild's pathfinding tag without their walkability being
        // changed.
        SetWalkability(structure.Cell, structure.UnwalkableMask, CellState.Valid, false);
        SetWalkabilityTags(structure.Cell, structure.WalkableMask, CellState.Valid, structure.PrebuildData.PathfindingTag);
        UpdateAreas();
    }

    public void SetWalkability(Cell cell, ValidityMask validityMask, CellState setForState, bool walkability)
    {
        var mask = validityMask.mask;
        var localPivot = validityMask.localPivotCell;

        var gridGraph = AstarPath.active.astarData.gridGraph;

        for (int row = 0; row < mask.GetLength(1); row++)
        {
            for (int col = 0; col < mask.GetLength(0); col++)
            {
                // Mask entries are placed relative to the pivot: for cell (10,5) and pivot (1,1),
                // entry [0,0] lands on (9,4). Entries outside the grid are skipped, and only
                // entries equal to setForState are applied.
                var currentCell = new Cell(cell.x - localPivot.x + col, cell.z - localPivot.z + row);
                if (currentCell.x < 0 || currentCell.x >= Width)
                {
                    continue;
                }

                if (currentCell.z < 0 || currentCell.z >= Height)
                {
                    continue;
                }

                if (mask[col, row] == setForState)
                {
                    AddGraphUpdateObject(gridGraph, currentCell, true, walkability, false, 0);
                }
            }

        }

        UpdateAreas();
    }

    public void SetWalkabilityTags(Cell cell, ValidityMask validityMask, CellState setForState, uint tag)
    {
        // Tags are limited to 0..31 because the query methods test them as bits of a 32-bit uint
        // mask.
        if (tag > 31)
        {
            throw new GameException("Tag must be in range (0,31)");
        }

        var mask = validityMask.mask;
        var localPivot = validityMask.localPivotCell;

        var gridGraph = AstarPath.active.astarData.gridGraph;

        for (int row = 0; row < mask.GetLength(1); row++)
        {
            for (int col = 0; col < mask.GetLength(0); col++)
            {
                var currentCell = new Cell(cell.x - localPivot.x + col, cell.z - localPivot.z + row);
                if (currentCell.x < 0 || currentCell.x >= Width)
                {
                    continue;
                }

                if (currentCell.z < 0 || currentCell.z >= Height)
                {
                    continue;
                }

                if (mask[col, row] == setForState)
                {
                    AddGraphUpdateObject(gridGraph, currentCell, false, true, true, tag);
                }
            }

        }

        UpdateAreas();
    }

    /// <summary>
    /// With setAsBaseWalkability, the new value becomes the one ReleaseWalkability restores. The
    /// cell must lie inside the grid, since the snapshot is indexed without a range check.
    /// </summary>
    public void SetWalkability(Cell cell, bool walkability, bool setAsBaseWalkability, bool updateAreas)
    {
        if (AstarPath.active == null)
        {
            return;
        }

        AddGraphUpdateObject(AstarPath.active.astarData.gridGraph, cell, true, walkability, false, 0);
        if (setAsBaseWalkability)
        {
            baseWalkability[cell.x, cell.z] = walkability;
        }

        if (updateAreas)
        {
            UpdateAreas();
        }
    }

    private void AddGraphUpdateObject(GridGraph graph, Cell cell, bool modifyWalkability, bool walkability, bool modifyTag, uint tag)
    {
        // The update bounds are 1 unit wide in x and z around the cell centre.
        var cellVector = GameRoot.Instance.TerrainGrid.GetCellCenterXZ(cell);

        // for some reasons Astarpath GraphUpdates are creeted with less height than
        // actual cell height, thats why we increase it to max :)
        var guo = new GraphUpdateObject(new Bounds(cellVector, Vector3.one + Vector3.up * float.MaxValue));
        guo.modifyWalkability = modifyWalkability;
        guo.setWalkability = walkability;
        guo.modifyTag = modifyTag;
        guo.setTag = (int)tag;
        guo.updatePhysics = false; // we do not take physics into account, as it may interfere with our units

        // and now update area
        graph.UpdateArea(guo);
    }

    public void SetNodePositionY(Cell cell, float yPosition)
    {
        var grid = AstarPath.active.astarData.gridGraph;
        // Node positions are stored as Int3 fixed point, so the new height passes through the
        // float-to-Int3 conversion.
        var node = grid.nodes[cell.z * Width + cell.x];

        Vector3 position = (Vector3)node.position;
        position.y = yPosition;
        node.position = (Int3)position;
    }

    public void ReleaseWalkability(Cell cell, bool updateAreas)
    {
        // Restores only walkability from the snapshot, not the tag.
        SetWalkability(cell, baseWalkability[cell.x, cell.z], false, updateAreas);
    }

    public void ReleaseWalkability(IStructure structure)
    {
        // Undoes SetWalkability(IStructure) over the same two masks, returning each affected node
        // to its snapshot walkability and tag. Unlike setting, it does not check IsPlaced.
        ReleaseWalkability(structure.Cell, structure.UnwalkableMask, CellState.Valid);
        ReleaseWalkabilityTags(structure.Cell, structure.WalkableMask, CellState.Valid);
    }

    public void ReleaseWalkability(Cell cell, ValidityMask validityMask, CellState rebuildForValue)
    {
        var mask = validityMask.mask;
        var localPivot = validityMask.localPivotCell;

        if (AstarPath.active == null)
        {
            return;
        }

        var gridGraph = AstarPath.active.astarData.gridGraph;

        for (int row = 0; row < mask.GetLength(1); row++)
        {
            for (int col = 0; col < mask.GetLength(0); col++)
            {
                var currentCell = new Cell(cell.x - localPivot.x + col, cell.z - localPivot.z + row);
                if (currentCell.x < 0 || currentCell.x >= Width)
                {
                    continue;
                }

                if (currentCell.z < 0 || currentCell.z >= Height)
                {
                    continue;
                }

                if (mask[col, row] == rebuildForValue)
                {
                    // Reads the snapshot at the absolute cell, not at the mask position.
                    AddGraphUpdateObject(gridGraph, currentCell, true, this.baseWalkability[currentCell.x, currentCell.z], false, 0);
                }
            }
        }

        UpdateAreas();
    }

    public void ReleaseWalkabilityTags(Cell cell, ValidityMask validityMask, CellState releaseForStat)
    {
        var mask = validityMask.mask;
        var localPivot = validityMask.localPivotCell;

        if (AstarPath.active == null)
        {
            return;
        }

        var gridGraph = AstarPath.active.astarData.gridGraph;

        for (int row = 0; row < mask.GetLength(1); row++)
        {
            for (int col = 0; col < mask.GetLength(0); col++)
            {
                var currentCell = new Cell(cell.x - localPivot.x + col, cell.z - localPivot.z + row);
                if (currentCell.x < 0 || currentCell.x >= Width)
                {
                    continue;
                }

                if (currentCell.z < 0 || currentCell.z >= Height)
                {
                    continue;
                }

                if (mask[col, row] == releaseForStat)
                {
                    AddGraphUpdateObject(gridGraph, currentCell, false, true, true, this.baseNodeTags[currentCell.x, currentCell.z]);
                }
            }
        }

        UpdateAreas();
    }

    public bool IsWalkable(int x, int z)
    {
        if (x < 0 || x >= Width || z < 0 || z >= Height)
        {
            // not true, but at least we cannot visit that cell.
            return false;
        }

        var node = AstarPath.active.astarData.gridGraph.nodes[z * Width + x];
        return node.Walkable;
    }

    public bool IsWalkable(Cell cell)
    {
        return IsWalkable(cell.x, cell.z);
    }

    public bool IsWalkable(Cell cell, uint tagMask)
    {
        if (cell.x < 0 || cell.x >= Width || cell.z < 0 || cell.z >= Height)
        {
            // not true, but at least we cannot visit that cell.
            return false;
        }

        var gridGraph = AstarPath.active.astarData.gridGraph;
        var node = gridGraph.nodes[cell.z * Width + cell.x];

        if (!node.Walkable)
        {
            return false;
        }

        // Tests the node's tag as a bit. Tag 3 maps to bit value 8, so a tagMask with that bit,
        // such as 8, allows the node, while 7 does not.
        return ((((long)tagMask) & (1u << (int)node.Tag)) != 0);
    }

    public GridNode GetNode(Cell cell)
    {
        return GetNode(cell.x, cell.z);
    }

    public GridNode GetNode(int x, int z)
    {
        var grid = AstarPath.active.astarData.gridGraph;
        return grid.nodes[x + Width * z];
    }

    public bool IsConnected(Cell cellA, Cell cellB)
    {
        // GetNode indexes without a range check, so both cells must lie inside the grid.
        var nodeA = GetNode(cellA);
        var nodeB = GetNode(cellB);
        return IsNodeConnected(nodeA, nodeB);
    }

    public bool IsConnectedAndWalkableTag(Cell cellA, Cell cellB, uint tagMask)
    {
        if (!IsWalkable(cellA) || !IsWalkable(cellB))
        {
            return false;
        }

        var nodeA = GetNode(cellA);
        var nodeB = GetNode(cellB);

        // Both walkable nodes must also carry a tag allowed by tagMask.
        if (((((long)tagMask) & (1u << (int)nodeA.Tag)) == 0) || ((((long)tagMask) & (1u << (int)nodeB.Tag)) == 0))
        {
            return false;
        }

        return IsNodeConnected(nodeA, nodeB);
    }

    protected bool IsNodeConnected(GridNode nodeA, GridNode nodeB)
    {
        // True only for one walkable node compared with itself, or for two walkable nodes with a
        // direct graph connection. Distant cells therefore report false even when a path exists.
        if (!nodeA.Walkable || !nodeB.Walkable)
        {
            return false;
        }

        if (nodeA == nodeB)
        {
            return true;
        }

        return nodeA.ContainsConnection(nodeB);
    }

    public List<Cell> GetStraightWalkablePath(CellF cellBegin, CellF cellEnd, uint tagMask, bool includeAdditionalCellsWhenCrossingDiagonaly, out int lastValidIndex)
    {
        // The whole supercover line is always returned, and lastValidIndex marks how far it can be
        // walked. A value of -1 means the starting cell is outside the grid, blocked or has a
        // disallowed tag.
        var cells = MathUtils.LineSupercover(cellBegin, cellEnd, includeAdditionalCellsWhenCrossingDiagonaly);
        if (!IsWalkable((Cell)cellBegin, tagMask))
        {
            lastValidIndex = -1;
            return cells;
        }

        var grid = AstarPath.active.astarData.gridGraph;
        // Walking starts from the node of cells[0]. Each step must stay inside the grid, be
        // walkable, carry an allowed tag and connect directly to the previous node. For cells A,
        // B, C where C is blocked, lastValidIndex ends at 1.
        var lastNode = grid.nodes[cells[0].x + Width * cells[0].z];
        lastValidIndex = 0;

        for (int i = 1; i < cells.Count; i++)
        {
            var currentCell = cells[i];
            if (currentCell.x < 0 || currentCell.x >= Width || currentCell.z < 0 || currentCell.z >= Height)
            {
                // current cell is not valid, this is last valid index
                break;
            }

            var currentNode = grid.nodes[currentCell.z * Width + currentCell.x];
            if (!currentNode.Walkable)
            {
                // current cell is not walkable, this is last valid index
                break;
            }

            if (((((long)tagMask) & (1u << (int)currentNode.Tag)) == 0))
            {
                // current cell is not walkable using our tag, this is last valid index
                break;
            }

            if (!lastNode.ContainsConnection(currentNode))
            {
                // cannot walk from lastNode to currentNode, so we can only stop at previous index
                break;
            }
            lastNode = currentNode;
            lastValidIndex = i;
        }

        return cells;
    }
}
