/*
 * Grid-based movement helpers that answer walkability questions using the shared TerrainGrid,
 * GridSystem and MovementGrid reached through GameRoot.Instance. Straight-line checks convert
 * world points to fractional cells, walk the cells a line crosses and report how far the line
 * stays walkable. The direction and position searches build on these to find a walkable heading or
 * the nearest walkable cell centre. Other helpers measure a polyline, turn a single-bit mask into
 * a bit index, run an A* query synchronously and pick a random walkable cell. The class holds no
 * state of its own, so every call reads the grids as they are at that moment.
 */
using Pathfinding;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MovementUtils
{
    /// <summary>
    /// Result of a straight-line walkability check: the crossed cells, the index of the last cell
    /// reached while still walkable (negative when none is, see IsLastValidCellValid) and a world
    /// point inside that cell.
    /// </summary>
    public class StraightPathCheckResult
    {
        public StraightPathCheckResult(List<Cell> lineCells, int lastValidCellIndex, Vector3 lastValidPointOnCell)
        {
            this.LineCells = lineCells;
            this.LastValidCellIndex = lastValidCellIndex;
            this.LastValidPointOnCell = lastValidPointOnCell;
        }

        public bool IsLastValidCellValid { get { return LastValidCellIndex >= 0; } }

        public List<Cell> LineCells { get; protected set; }

        public int LastValidCellIndex { get; protected set; }

        /// <summary>
        /// True when the last valid index is the final cell. An empty LineCells with an index of -1
        /// also satisfies this.
        /// </summary>
        public bool IsStraightLineValid { get { return LineCells.Count - 1 == LastValidCellIndex; } }

        public Vector3 LastValidPointOnCell { get; set; }
    }

    /// <summary>
    /// Sums the segment lengths between consecutive points. For (0,0,0), (3,0,0), (3,4,0) this
    /// gives 3 + 4 = 7, and an array of zero or one point gives 0.
    /// </summary>
    public static float CalculatePathLength(Vector3[] vectorPath)
    {
        // A null path counts as infinitely long, so it loses any shortest-path comparison.
        if (vectorPath == null)
        {
            return float.PositiveInfinity;
        }

        float length = 0f;

        for (int i = 0; i < vectorPath.Length - 1; ++i)
        {
            length += Vector3.Distance(vectorPath[i], vectorPath[i + 1]);
        }

        return length;
    }
    

    /// <summary>
    /// Probes directions alternating around the start angle (0, -step, +step, -2*step, +2*step...) and
    /// returns the first whose centre line and both side lines of the given thickness are walkable
    /// for probedDistance. For angleStep 45 it tries 8 directions.
    /// </summary>
    public static float FindProperDirectionAngle(Vector3 position, float forwardAxisBasedAngle,
        float angleStep, float probedDistance, float thickness, uint pathfindingTagMask)
    {
        // Any remainder of 360 / angleStep is dropped, so a step of 50 gives 7 probes.
        int tryDirections = (int)(360f / angleStep);
        float angle = forwardAxisBasedAngle;

        TerrainGrid terrainGrid = GameRoot.Instance.TerrainGrid;
        GridSystem gridSystem = GameRoot.Instance.GridSystem;
        MovementGrid movementGrid = GameRoot.Instance.MovementGrid;

        bool startValidPoint = gridSystem.IsWalkable(position, pathfindingTagMask);
        float halfThickness = thickness * 0.5f;
        float defaultOutsideGridAngle = angle;
        bool isNotOutsideGridRecordedYet = false;

        if (startValidPoint)
        {
            CellF cellFStart;
            // If the start has no fractional cell, nothing can be probed and the input angle is
            // returned unchanged.
            if (!terrainGrid.GetCellFAtPoint(position, out cellFStart))
            {
                return forwardAxisBasedAngle;
            }

            for (int i = 0; i < tryDirections; ++i)
            {
                int directionSign = (i % 2 == 0) ? 1 : -1;
                // (i + 1) / 2 is integer division, so i = 0, 1, 2, 3 gives multiples 0, 1, 1, 2
                // while the sign flips each time. With step 45 the last probe (i = 7) is offset
                // -180. The angle is not wrapped, so forward 350 plus 45 returns 395.
                angle = forwardAxisBasedAngle + angleStep * ((i + 1) / 2) * directionSign;
                Vector3 directionVector = Quaternion.AngleAxis(angle, Vector3.up) * Vector3.forward * probedDistance;

                bool allPathsValid = true;

                CellF cellFEnd;
                // A probe whose end lies off the grid is skipped entirely and cannot become the
                // fallback angle either.
                if (!terrainGrid.GetCellFAtPoint(position + directionVector, out cellFEnd))
                {
                    continue;
                }

                int lastValidIndex;
                List<Cell> calculatedPath = movementGrid.GetStraightWalkablePath(cellFStart, cellFEnd, pathfindingTagMask, true, out lastValidIndex);
                if (calculatedPath.Count - 1 != lastValidIndex)
                {
                    allPathsValid = false;
                }

                // The first direction whose centre line alone is walkable is kept as the fallback,
                // even if its side lines fail below.
                if (allPathsValid && !isNotOutsideGridRecordedYet)
                {
                    defaultOutsideGridAngle = angle;
                    isNotOutsideGridRecordedYet = true;
                }

                if (allPathsValid && thickness > 0f)
                {
                    // Crossing with up gives a horizontal perpendicular. Scaled by half the
                    // thickness, it offsets two lines parallel to the centre line.
                    Vector3 vectorToSideAxis = Vector3.Cross(directionVector.normalized, Vector3.up) * halfThickness;
                    Vector3[] vectorsToCheck = new Vector3[2] { position + vectorToSideAxis, position - vectorToSideAxis };

                    for (int j = 0; j < vectorsToCheck.Length; ++j)
                    {
                        CellF cellFThicknessStart;
                        // A side line whose start or end is off the grid is skipped rather than
                        // failing the direction.
                        if (!terrainGrid.GetCellFAtPoint(vectorsToCheck[j], out cellFThicknessStart))
                        {
                            continue;
                        }

                        CellF cellFThicknessEnd;
                        if (!terrainGrid.GetCellFAtPoint(vectorsToCheck[j] + directionVector, out cellFThicknessEnd))
                        {
                            continue;
                        }

                        int lastValidThicknessIndex;
                        List<Cell> thicknessCalculatedPath = movementGrid.GetStraightWalkablePath(cellFThicknessStart, cellFThicknessEnd, pathfindingTagMask, true, out lastValidThicknessIndex);
                        if (thicknessCalculatedPath.Count - 1 != lastValidThicknessIndex)
                        {
                            allPathsValid = false;
                        }

                        if (!allPathsValid)
                        {
                            break;
                        }
                    }
                }

                if (allPathsValid)
                {
                    return angle;
                }
            }
        }

        // When the start itself is not walkable, the heading instead points at the nearest
        // walkable cell centre within ceil(probedDistance) rings; 2.3 becomes 3.
        if (!startValidPoint)
        {
            int maxProbeDistance = (int)Mathf.Ceil(probedDistance);
            Vector3 findedProperPosition = MovementUtils.FindClosestValidPosition(position, maxProbeDistance, pathfindingTagMask);

            if (findedProperPosition != position)
            {
                // The signed angle from forward around up is moved into [0, 360), so -90 becomes
                // 270.
                float properPositionAngle = MathUtils.AngleSigned(Vector3.forward, (findedProperPosition - position).normalized, Vector3.up);
                if (properPositionAngle < 0f)
                {
                    properPositionAngle = 360f + properPositionAngle;
                }

                return properPositionAngle;
            }
        }

        // Reached when no probe passed every check or no walkable cell was found. It holds the
        // first centre-walkable angle or, failing that, the input angle.
        return defaultOutsideGridAngle;
    }

    /// <summary>
    /// Searches square rings around the cell holding position, ring i at Chebyshev distance i for i
    /// from 1 to probedDistance. It returns the centre of the walkable cell nearest to position
    /// within the first ring that has any. The start cell is never tested. With no hit, or a
    /// probedDistance below 1, position comes back unchanged, which callers detect by comparing it
    /// with the input.
    /// </summary>
    public static Vector3 FindClosestValidPosition(Vector3 position, int probedDistance, uint pathfindingTagMask)
    {
        Cell startCell;
        TerrainGrid terrainGrid = GameRoot.Instance.TerrainGrid;
        GridSystem gridSystem = GameRoot.Instance.GridSystem;
        MovementGrid movementGrid = GameRoot.Instance.MovementGrid;

        startCell = terrainGrid.GetCellAtPointUnsafe(position);

        float distance = float.MaxValue;
        Vector3 result = position;

        for (int i = 1; i <= probedDistance; ++i)
        {
            // Top and bottom rows of ring i, followed below by the left and right columns. Ring 1
            // around (5,5) visits x 4..6 at z 4 and 6, then z 4..6 at x 4 and 6, so each corner is
            // seen twice; the strict comparison makes that harmless.
            for (int x = startCell.x - i; x <= startCell.x + i; ++x)
            {
                Cell newCell = new Cell(x, startCell.z - i);
                Vector3 cellCenter;

                if (terrainGrid.GetCellCenterPoint(newCell, out cellCenter))
                {
                    if (gridSystem.IsWalkable(newCell, pathfindingTagMask))
                    {
                        if ((position - cellCenter).sqrMagnitude < distance)
                        {
                            result = cellCenter;
                            distance = (position - cellCenter).sqrMagnitude;
                        }
                    }
                }

                newCell = new Cell(x, startCell.z + i);

                if (terrainGrid.GetCellCenterPoint(newCell, out cellCenter))
                {
                    if (gridSystem.IsWalkable(newCell, pathfindingTagMask))
                    {
                        if ((position - cellCenter).sqrMagnitude < distance)
                        {
                            result = cellCenter;
                            distance = (position - cellCenter).sqrMagnitude;
                        }
                    }
                }
            }

            for (int z = startCell.z - i; z <= startCell.z + i; ++z)
            {
                Cell newCell = new Cell(startCell.x - i, z);
                Vector3 cellCenter;

                if (terrainGrid.GetCellCenterPoint(newCell, out cellCenter))
                {
                    if (gridSystem.IsWalkable(newCell, pathfindingTagMask))
                    {
                        if ((position - cellCenter).sqrMagnitude < distance)
                        {
                            result = cellCenter;
                            distance = (position - cellCenter).sqrMagnitude;
                        }
                    }
                }

                newCell = new Cell(startCell.x + i, z);

                if (terrainGrid.GetCellCenterPoint(newCell, out cellCenter))
                {
                    if (gridSystem.IsWalkable(newCell, pathfindingTagMask))
                    {
                        if ((position - cellCenter).sqrMagnitude < distance)
                        {
                            result = cellCenter;
                            distance = (position - cellCenter).sqrMagnitude;
                        }
                    }
                }
            }

            // Stops after the first ring with a hit, so farther rings are never scanned once a
            // nearer ring has a walkable cell.
            if (result != position)
            {
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the index of the single set bit by shifting until the low bit is 1, so 8 (binary
    /// 1000) gives 3.
    /// </summary>
    public static uint PathfindingMaskToTag(int pathfindingMask)
    {
        uint tag = (uint)pathfindingMask;

        // x & (x - 1) clears the lowest set bit, so a nonzero result means two or more bits are
        // set.
        if ((tag & (tag - 1)) != 0)
        {
            throw new GameException("mask have more than one bit set");
        }

        // Zero passes the test above, so it is rejected here; without this the shift loop would
        // never end.
        if (tag == 0)
        {
            throw new GameException("mask cannot be zero");
        }

        uint result = 0;
        while ((tag & 1) != 1)
        {
            tag >>= 1;
            ++result;
        }

        return result;
    }

    /// <summary>
    /// Starts an A* path request with tagMask as its enabled tags and blocks until the path is
    /// computed. The returned path may have failed, and callers must check that.
    /// </summary>
    public static Pathfinding.Path GetPathNow(Vector3 start, Vector3 end, uint tagMask)
    {
        var startP = Pathfinding.ABPath.Construct(start, end, null);
        startP.enabledTags = (int)tagMask;
        AstarPath.StartPath(startP, false);
        AstarPath.WaitForPath(startP);

        return startP;
    }

    /// <summary>
    /// Maps both points to fractional cells and delegates. When the whole line is walkable, the
    /// reported point is replaced by the exact end point instead of the cell-based approximation.
    /// </summary>
    public static StraightPathCheckResult CheckStraightPathValidity(Vector3 startCellPt, Vector3 endCellPt, uint tagMask)
    {
        TerrainGrid terrainGrid = GameRoot.Instance.TerrainGrid;
        CellF startCellF;
        terrainGrid.GetCellFAtPoint(startCellPt, out startCellF);
        CellF endCellF;
        terrainGrid.GetCellFAtPoint(endCellPt, out endCellF);

        var res =  CheckStraightPathValidity(startCellF, endCellF, tagMask);
        if(res.IsStraightLineValid)
        {
            res.LastValidPointOnCell = endCellPt;
        }
        return res;
    }

    public static StraightPathCheckResult CheckStraightPathValidity(CellF startCellF, CellF endCellF, uint tagMask)
    {
        int lastValidCell;
        MovementGrid movementGrid = GameRoot.Instance.MovementGrid;
        List<Cell> lineCells = movementGrid.GetStraightWalkablePath(startCellF, endCellF, tagMask, true, out lastValidCell);
        // No walkable cell at all: the point is a sentinel with float.MinValue in every component.
        if(lastValidCell == -1)
        {
            var res = new StraightPathCheckResult(lineCells, lastValidCell, Vector3.one * float.MinValue);
            return res;
        }

        float endCellFX = endCellF.x;
        float endCellFZ = endCellF.z;
        Vector3 lastValidPointOnCell;

        // Partial line: for each axis, compute the line parameter t (0 at start, 1 at end) where
        // the line crosses the far edge of the last valid cell in its direction of travel. An axis
        // with no movement keeps t = 1.
        if (lineCells.Count - 1 != lastValidCell)
        {
            CellF dirVectorF = endCellF - startCellF;
            Cell lastValidCellCell = lineCells[lastValidCell];
            float deltaX = 1f;
            if (dirVectorF.x > 0f)
            {
                float diffX = (lastValidCellCell.x + 1) - startCellF.x;
                deltaX = diffX / dirVectorF.x;
            }
            if (dirVectorF.x < 0f)
            {
                float diffX = (lastValidCellCell.x) - startCellF.x;
                deltaX = diffX / dirVectorF.x;
            }
            
            float deltaZ = 1f;
            if (dirVectorF.z > 0f)
            {
                float diffZ = (lastValidCellCell.z + 1) - startCellF.z;
                deltaZ = diffZ / dirVectorF.z;
            }
            if (dirVectorF.z < 0f)
            {
                float diffZ = (lastValidCellCell.z) - startCellF.z;
                deltaZ = diffZ / dirVectorF.z;
            }
                
            // The smaller t is where the line first leaves the cell, and subtracting 0.0001 keeps
            // the point just inside. For start (0.5,0.5), end (4.5,0.5) and last valid cell (2,0):
            // t_x = (3 - 0.5) / 4 = 0.625 and t_z = 1, so x = 0.5 + 4 × 0.6249 = 2.9996 and z =
            // 0.5.
            float minDelta = (deltaX > deltaZ) ? deltaZ : deltaX;
            minDelta -= 0.0001f;
            endCellFX = startCellF.x + dirVectorF.x * minDelta;
            endCellFZ =  startCellF.z + dirVectorF.z * minDelta;

            GameRoot.Instance.TerrainGrid.GetApproximatedPositionInCell(new CellF(endCellFX, endCellFZ), out lastValidPointOnCell);
        }
        else
        {
            GameRoot.Instance.TerrainGrid.GetApproximatedPositionInCell(endCellF, out lastValidPointOnCell);
        }

        var result = new StraightPathCheckResult(lineCells, lastValidCell, lastValidPointOnCell);
        return result;
    }

    /// <summary>
    /// Checks each step between consecutive crossed cells with IsConnectedAndWalkableTag, and an
    /// end off the grid gives false. A single-cell line has no step to check and returns true.
    /// </summary>
    public static bool IsStraightPathValid(Vector3 startCellPt, Vector3 endCellPt, uint tagMask)
    {
        TerrainGrid terrainGrid = GameRoot.Instance.TerrainGrid;
        GridSystem gridSystem = GameRoot.Instance.GridSystem;
        CellF startCellF;
        if (!terrainGrid.GetCellFAtPoint(startCellPt, out startCellF))
        {
            return false;
        }
        CellF endCellF;
        if (!terrainGrid.GetCellFAtPoint(endCellPt, out endCellF))
        {
            return false;
        }

        List<Cell> lineCells = MathUtils.LineSupercover(startCellF.x, startCellF.z, endCellF.x, endCellF.z, true);
        for (int i = 1; i < lineCells.Count; ++i)
        {
            if (!gridSystem.IsConnectedAndWalkableTag(lineCells[i - 1], lineCells[i], tagMask))
            {
                return false;
            }
        }

        return true;
    }

    public static bool IsStraightPathValid(Cell startCell, Cell endCell, uint tagmask)
    {
        GridSystem gridSystem = GameRoot.Instance.GridSystem;
        // Equal start and end cells are decided by that one cell's walkability.
        if (startCell == endCell)
        {
            return gridSystem.IsWalkable(startCell, tagmask);
        }
        List<Cell> lineCells = MathUtils.LineSupercover(startCell, endCell);
        for (int i = 1; i < lineCells.Count; ++i)
        {
            if (!gridSystem.IsConnectedAndWalkableTag(lineCells[i - 1], lineCells[i], tagmask))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Tries up to maxRandomTries random cells; the int overload of Random.Range excludes its upper
    /// bound. It then scans every cell row by row from (0,0), so it returns true whenever any
    /// walkable cell exists. Otherwise dropCell is (int.MinValue, int.MinValue).
    /// </summary>
    public static bool GetRandomCell(uint tagMask, int maxRandomTries, out Cell dropCell)
    {
        int gridWidth = GameRoot.Instance.TerrainGrid.gridData.xRes;
        int gridHeight = GameRoot.Instance.TerrainGrid.gridData.zRes;
        MovementGrid movementGrid = GameRoot.Instance.MovementGrid;

        for (int i = 0; i < maxRandomTries; ++i)
        {
            int cX = UnityEngine.Random.Range(0, gridWidth);
            int cZ = UnityEngine.Random.Range(0, gridHeight);
            dropCell = new Cell(cX, cZ);
            if (movementGrid.IsWalkable(dropCell, tagMask))
            {
                return true;
            }
        }

        // Fallback scan: finds the walkable cell with the lowest z, then the lowest x.
        for (int z = 0; z < gridHeight; ++z)
        {
            for (int x = 0; x < gridWidth; ++x)
            {
                dropCell = new Cell(x, z);
                if (movementGrid.IsWalkable(dropCell, tagMask))
                {
                    return true;
                }
            }
        }

        dropCell = new Cell(int.MinValue, int.MinValue);
        return false;
    }
}
