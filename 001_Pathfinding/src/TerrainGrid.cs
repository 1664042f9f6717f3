/*
 * Samples terrain height by casting one ray per grid corner, classifies each cell from its four
 * corners, and then erodes cells that border a steep drop. Afterwards it answers cell, height and
 * placement-mask queries. The constructor runs these steps in that order: corner points and hit
 * flags feed the per-cell states, and erosion reads those states and the corner-derived cell
 * centers while rewriting states in place. Corners are stored once and shared by up to four cells,
 * so writing a corner also changes neighbouring cells. Mask methods map entries to cells as cell
 * minus the mask pivot plus the entry index, the same convention PlacementGrid uses.
 */
using System;
using UnityEngine;

/// <summary>
/// A grid that use terrain cells raycasting mechanism as approximation for terrain bumps detection.
/// Is sized based on terrain size in given units. Note that it potentialy will not cover entire provided terrain bounds.
/// Validity of cells may change over time, if grid is not static unmount and mount it again.
/// </summary>
/// <remarks>
/// General concept:
/// When considering cells, each cell is a quad shape, which vertices are directly corresponding to the corners
/// of path graph cells. Now, when performing build size and vertical gaps checkings, the same quad subcells is
/// being checked. Additionally, downslope subcells are checked, if given option is true (there may be sligth down slope
/// similar to obstacle size, which still we do not want to have building spot there). If any of tests fail, the entire cell
/// is set to be invalid.
/// </remarks>
public class TerrainGrid {
    /// <summary>
    /// The grid keeps a reference to the settings object, so later queries use the same anchor,
    /// cell size and resolution as the sampled data.
    /// </summary>
    public TerrainGridGenerationData gridData;
    /// <summary>
    /// Holds (xRes + 1) by (zRes + 1) corner points. Cell (x, z) uses corners (x, z) through (x +
    /// 1, z + 1), so adjacent cells share corners. Corners whose ray missed hold float.MinValue as
    /// height.
    /// </summary>
    private Vector3[,] cornerPts;
    /// <summary>
    /// Per-corner ray hit flags, the same size as cornerPts.
    /// </summary>
    private bool[,] hitResults;
    /// <summary>
    /// xRes by zRes cell states: Unused when a corner ray missed, Invalid when too uneven or
    /// eroded, otherwise Valid.
    /// </summary>
    private CellState[,] gridCellsValidity;

    /// <summary>
    /// Initializes a new instance of terrain grid. Corners will be generated immediatly.
    /// </summary>
    /// <param name="data">The grid generation data (anchor, cell size, resolution, rays and erosion settings).</param>
    public TerrainGrid(TerrainGridGenerationData data) {
        gridData = data;
        cornerPts = GenerateCornerPoints(data, out hitResults);
        gridCellsValidity = GenerateGridCellsValidity(cornerPts, hitResults, data.maxCellCornersYDifference);
        ErrodeForDownSlops(data);
    }

    /// <summary>
    /// Rays start at the anchor's height, offset by x and z times cellSize. For example, anchor (0,
    /// 50, 0) and cellSize 2 put corner (3, 1) at origin (6, 50, 2). Each corner is independent, so
    /// the reverse loop order does not affect the result.
    /// </summary>
    public Vector3[,] GenerateCornerPoints(TerrainGridGenerationData data, out bool[,] hitResult) {
        Vector3[,] points = new Vector3[data.xRes + 1, data.zRes + 1];
        hitResult = new bool[data.xRes + 1, data.zRes + 1];

        var anchor = data.gridAnchor;
        var cellSize = data.cellSize;
        var rayDirection = data.rayDirection;
        var rayDistance = data.rayDistance;
        var layers = data.layers;

        for (int z = data.zRes; z >= 0; z--) {
            for (int x = data.xRes; x >= 0; x--) {
                Vector3 orig = new Vector3(anchor.x + x * cellSize, anchor.y, anchor.z + z * cellSize);
                RaycastHit hit;
                if (Physics.Raycast(orig, rayDirection, out hit, rayDistance, layers)) {
                    hitResult[x, z] = true;
                    points[x, z] = hit.point;
                }
                else {
                    hitResult[x, z] = false;
                    // A miss keeps the corner's x and z but sets y to float.MinValue. Every cell
                    // using this corner then becomes Unused, whatever its height spread.
                    points[x, z] = Vector3.Scale(new Vector3(1, 0, 1), orig) + Vector3.up * (float.MinValue);
                }
            }
        }
        return points;
    }

    public CellState[,] GenerateGridCellsValidity(Vector3[,] cornerPts, bool[,] hitResults, float maxCellCornersHeightDifference) {
        // The cell resolution is derived from the corner array: one less in each axis.
        int xRes = hitResults.GetLength(0) - 1;
        int zRes = hitResults.GetLength(1) - 1;
        CellState[,] cellValidity = new CellState[xRes, zRes];

        for (int z = zRes - 1; z >= 0; z--) {
            for (int x = xRes - 1; x >= 0; x--) {
                bool valid = true;

                // A cell is usable only if all four corner rays hit; otherwise it becomes Unused
                // regardless of the level test below.
                valid &= hitResults[x, z];
                valid &= hitResults[x + 1, z];
                valid &= hitResults[x, z + 1];
                valid &= hitResults[x + 1, z + 1];

                bool level = true;
                float max, min;
                max = min = cornerPts[x, z].y;
                // The bits of i select the remaining corners: i = 1 is (x + 1, z), 2 is (x, z +
                // 1), 3 is (x + 1, z + 1). The running height range is checked after each corner.
                // Example: heights 1.0, 1.2, 1.1, 1.6 with a limit of 0.5 reach a range of 0.6 at
                // the last corner, so the cell is Invalid.
                for (int i = 1; i < 4; i++) {
                    int cX = (i & 1) != 0 ? 1 : 0;
                    int cZ = (i & 2) != 0 ? 1 : 0;
                    float val = cornerPts[x + cX, z + cZ].y;
                    min = Mathf.Min(min, val);
                    max = Mathf.Max(max, val);
                    level &= (max - min) <= maxCellCornersHeightDifference;
                    if (!level) {
                        break;
                    }
                }

                cellValidity[x, z] = valid ? (level ? CellState.Valid : CellState.Invalid) : CellState.Unused;
            }
        }
        return cellValidity;
    }

    /// <summary>
    /// Marks a cell Invalid when a neighbour that is not Valid (off the grid, Unused or Invalid)
    /// fails the sub-quad probe against this cell's center. States are written in place while
    /// scanning by increasing z then x, so a cell eroded earlier counts as an Invalid neighbour for
    /// cells visited after it.
    /// </summary>
    public void ErrodeForDownSlops(TerrainGridGenerationData gridData) {
        const int ORDER = 8;
        // The first four offsets are the orthogonal neighbours and the last four the diagonal
        // ones. The index range below selects which group is checked.
        int[] checkCellX = new int[] { -1, 1, 00,  0, -1, -1,  1,  1 };
        int[] checkCellZ = new int[] { 00,  0, 1, -1,  1, -1,  1, -1 };
        int xRes = this.gridData.xRes;
        int zRes = this.gridData.zRes;

        // With both checks the range is 0..7, orthogonal only gives 0..3, and diagonal only gives
        // 4..7. With neither, idxLimit is -1 and erosion is skipped. The & here is a
        // non-short-circuit bool AND.
        int idxOffset = gridData.erodeDiagonalCheck & !gridData.erodeOrthogonalCheck ? ORDER / 2 : 0;
        int idxLimit = idxOffset + (gridData.erodeOrthogonalCheck ? ORDER / 2 : 0) +
            (gridData.erodeDiagonalCheck ? ORDER / 2 : 0) - 1;

        if (idxOffset > idxLimit) {
            return;
        }

        for (int z = 0; z < zRes; z++) {
            for (int x = 0; x < xRes; x++) {
                Cell cell = new Cell(x, z);

                Vector3 thisCenter;
                // Unused and off-grid cells have no center and are never eroded.
                if (!GetCellCenterPoint(cell, out thisCenter)) {
                    continue;
                }
                bool errode = false;
                for (int i = idxOffset; i <= idxLimit; i++) {
                    Cell otherCell = new Cell(x + checkCellX[i], z + checkCellZ[i]);
                    Vector3 otherCenter;
                    // IsCellInvalid already implies an in-grid, non-Unused neighbour, so
                    // GetCellCenterPoint succeeds here and only the height comparison decides.
                    if (IsCellInvalid(otherCell) && GetCellCenterPoint(otherCell, out otherCenter) &&
                        thisCenter.y < otherCenter.y) {
                        //do not check neighbours of neighbour cells of cell that is already invalid and slope
                        //between are due to lack of checking and erroding might lead to increased unbuildable area
                        continue;
                    }
                    // Valid neighbours are never probed. Any other neighbour, including one off
                    // the grid, erodes this cell as soon as its probe fails, which ends the
                    // neighbour loop.
                    if (!IsCellValid(otherCell) && !CheckNeighbourCellSubQuadsUsabilityUnsafe(gridData, cell,
                            otherCell, gridData.erodeRaysResolution,
                            gridData.erodeOrthogonalCheck, gridData.erodeDiagonalCheck)) {
                        errode = true;
                        break;
                    }
                }
                if (errode) {
                    SetCellValidity(cell, CellState.Invalid);
                }
            }
        }
    }
    /// <summary>
    /// Probes only the quarter quads of the neighbour that touch the current cell, using one shared
    /// condition whose height range is reset before each quarter. Returns true when the offset
    /// matches no enabled branch, such as a diagonal neighbour with only the orthogonal check on.
    /// </summary>
    private bool CheckNeighbourCellSubQuadsUsabilityUnsafe(TerrainGridGenerationData gridData, Cell currentCell,
            Cell neighbourCell, int raysResolution, bool orthogonalCheck, bool diagonalCheck) {
        Vector3 relativeCenter;
        if(!GetCellCenterPoint(currentCell, out relativeCenter)) {
            throw new GameException("curretnCell must be a valid cell!");
        }
        // Each probe hit must stay within maxCellCornersYDifference of the other hits in its
        // quarter. It also must not lie more than erodeMaxNeighbourCellYDownslopeDifference below
        // this cell's averaged center.
        QuadRaycastCondition condition = new QuadRaycastCondition(relativeCenter,
            gridData.erodeMaxNeighbourCellYDownslopeDifference, gridData.maxCellCornersYDifference);
        if (!currentCell.IsNeighbour(neighbourCell, true)) {
            throw new GameException("Cells are not neighbours!");
        }
        // Offsets are current minus neighbour, so an xOffset of -1 means the neighbour lies at x +
        // 1.
        int xOffset = currentCell.x - neighbourCell.x;
        int zOffset = currentCell.z - neighbourCell.z;

        if (orthogonalCheck) {
            condition.Reset();
            // Neighbour to the right: its left two quarters, bottom then top, face this cell, and
            // both must pass.
            if (xOffset == -1 && zOffset == 0) {
                if (RaycastQuadUnsafe(gridData, neighbourCell, raysResolution, false, false, condition.Condition)) {
                    condition.Reset();
                    if (RaycastQuadUnsafe(gridData, neighbourCell, raysResolution, false, true, condition.Condition)) {
                        return true;
                    }
                }
                return false;
            }
            else if (xOffset == 1 && zOffset == 0) {
                // Neighbour to the left: its right two quarters are probed.
                if (RaycastQuadUnsafe(gridData, neighbourCell, raysResolution, true, false, condition.Condition)) {
                    condition.Reset();
                    if (RaycastQuadUnsafe(gridData, neighbourCell, raysResolution, true, true, condition.Condition)) {
                        return true;
                    }
                }
                return false;
            }
            else if (xOffset == 0 && zOffset == -1) {
                // Neighbour above in z: its bottom-left and bottom-right quarters are probed.
                if (RaycastQuadUnsafe(gridData, neighbourCell, raysResolution, false, false, condition.Condition)) {
                    condition.Reset();
                    if (RaycastQuadUnsafe(gridData, neighbourCell, raysResolution, true, false, condition.Condition)) {
                        return true;
                    }
                }
                return false;
            }
            else if (xOffset == 0 && zOffset == 1) {
                // Neighbour below in z: its top two quarters are probed.
                if (RaycastQuadUnsafe(gridData, neighbourCell, raysResolution, false, true, condition.Condition)) {
                    condition.Reset();
                    if (RaycastQuadUnsafe(gridData, neighbourCell, raysResolution, true, true, condition.Condition)) {
                        return true;
                    }
                }
                return false;
            }
        }
        if (diagonalCheck) {
            condition.Reset();
            // For a diagonal neighbour, only the single quarter sharing this cell's corner is
            // probed. Offsets (-1, -1) put the neighbour at (x + 1, z + 1) and test its
            // bottom-left quarter.
            if (xOffset == -1 && zOffset == -1) {
                return RaycastQuadUnsafe(gridData, neighbourCell, raysResolution, false, false, condition.Condition);
            }
            else if (xOffset == 1 && zOffset == -1) {
                return RaycastQuadUnsafe(gridData, neighbourCell, raysResolution, true, false, condition.Condition);
            }
            else if (xOffset == -1 && zOffset == 1) {
                return RaycastQuadUnsafe(gridData, neighbourCell, raysResolution, false, true, condition.Condition);
            }
            else if (xOffset == 1 && zOffset == 1) {
                return RaycastQuadUnsafe(gridData, neighbourCell, raysResolution, true, true, condition.Condition);
            }
        }
        return true;
    }
    /// <summary>
    /// Ignores validity (casts to unusable cells as well, behavior for such cell is undefined)! Also, ignores corners.
    /// Not used corners and corners not present in scene may case ray to hit opposite cell part! Such a case will
    /// result in incorrect validity detection.
    /// </summary>
    /// <param name="gridData">The grid data.</param>
    /// <param name="cell">The cell.</param>
    /// <param name="raysResolution">The rays resolution.</param>
    /// <param name="right">if <c>true</c> uses right half of cell.</param>
    /// <param name="top">if <c>true</c>uses top half of cell.</param>
    /// <param name="condition">The condition.</param>
    private bool RaycastQuadUnsafe(TerrainGridGenerationData gridData, Cell cell, int raysResolution, bool right, bool top,
            Func<RaycastHit, bool> condition) {
        // Ray origins lie on the flat plane at the anchor's height, so the probe does not depend
        // on the stored corner points.
        Vector3 anchor = new Vector3(gridData.gridAnchor.x + cell.x * gridData.cellSize, gridData.gridAnchor.y,
            gridData.gridAnchor.z + cell.z * gridData.cellSize);

        Vector3 P1 = anchor;
        Vector3 P2 = anchor + new Vector3(0, 0, gridData.cellSize);
        Vector3 P3 = anchor + new Vector3(gridData.cellSize, 0, 0);

        Vector3 vDX = (P3 - P1) / 2.0f;
        Vector3 vDZ = (P2 - P1) / 2.0f;

        // leftBot is the bottom-left of the chosen quarter: half a cell further in x when right is
        // true, and in z when top is true.
        Vector3 leftBot = P1 + (right ? vDX : Vector3.zero) + (top ? vDZ : Vector3.zero);

        // raysResolution must be at least 2, since the ray spacing divides by raysResolution - 1.
        if (raysResolution <= 1) {
            throw new NotImplementedException("should use special case for this one.TODO!");
        }

        RaycastHit hit;
        // This first ray has the same origin as the (0, 0) ray of the loop below, so that point is
        // tested twice. This does not change the min/max tracking.
        if (!Physics.Raycast(leftBot, gridData.rayDirection, out hit, gridData.rayDistance, gridData.layers)) {
            return false;
        }
        if (!condition(hit)) {
            return false;
        }

        // raysResolution by raysResolution rays span the quarter edge to edge. For example,
        // cellSize 2 and resolution 3 give offsets 0, 0.5 and 1 on each axis. Any miss or failed
        // condition returns false at once.
        for (int x = 0; x < raysResolution; x++) {
            Vector3 vX = vDX * (float) x / (float) (raysResolution - 1);
            for (int z = 0; z < raysResolution; z++) {
                Vector3 vZ = vDZ * (float) z / (float) (raysResolution - 1);
                Vector3 origin = leftBot + vX + vZ;
                if (!Physics.Raycast(origin, gridData.rayDirection, out hit, gridData.rayDistance, gridData.layers)) {
                    return false;
                }
                if (!condition(hit)) {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Off-grid cells read as Unused here and in IsCellUnused, but count as neither Valid nor
    /// Invalid in the checks below.
    /// </summary>
    public CellState GetCellState(Cell cell) {
        if (!IsCellInBounds(cell)) {
            return CellState.Unused;
        }
        return gridCellsValidity[cell.x, cell.z];
    }

    public bool IsCellValid(Cell cell) {
        return IsCellValid(cell.x, cell.z);
    }
    public bool IsCellValid(int x, int z) {
        if (!IsCellInBounds(x, z)) {
            return false;
        }
        return gridCellsValidity[x, z] == CellState.Valid;
    }

    public bool IsCellUnused(Cell cell) {
        if (!IsCellInBounds(cell)) {
            return true;
        }
        return gridCellsValidity[cell.x, cell.z] == CellState.Unused;
    }
    public bool IsCellInvalid(Cell cell) {
        if (!IsCellInBounds(cell)) {
            return false;
        }
        return gridCellsValidity[cell.x, cell.z] == CellState.Invalid;
    }
    public bool IsCellInBounds(Cell cell) {
        return IsCellInBounds(cell.x, cell.z);
    }
    public bool IsCellInBounds(int x, int z) {
        if (x >= gridData.xRes || x < 0) {
            return false;
        }
        if (z >= gridData.zRes || z < 0) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Gets the cell at point. Result is true only if cell is not unused.
    /// </summary>
    /// <param name="point">The point.</param>
    /// <param name="cell">The cell.</param>
    public bool GetCellAtPoint(Vector3 point, out Cell cell) {
        // Only x and z of the point are used. Floor division maps negative offsets to negative
        // cells; for example, an x offset of -0.5 with cellSize 2 gives x = -1. The cell is
        // written even when the result is false.
        Vector3 p = point - gridData.gridAnchor;
        cell.x = Mathf.FloorToInt(p.x / gridData.cellSize);
        cell.z = Mathf.FloorToInt(p.z / gridData.cellSize);
        return !IsCellUnused(cell);
    }
    /// <summary>
    /// Gets the cell at point. Result is true only if cell is not unused.
    /// </summary>
    /// <param name="point">The point.</param>
    /// <param name="cellf">The cell.</param>
    public bool GetCellFAtPoint(Vector3 point, out CellF cellf) {
        Vector3 p = point - gridData.gridAnchor;
        cellf.x = p.x / gridData.cellSize;
        cellf.z = p.z / gridData.cellSize;
        // Validity is judged on the integer cell given by CellF's conversion to Cell, while the
        // fractional coordinates are returned unchanged.
        return !IsCellUnused((Cell) cellf);
    }
    /// <summary>
    /// Gets the cell at point. Ignores point out of bounds!
    /// </summary>
    public Cell GetCellAtPointUnsafe(Vector3 point) {
        Vector3 p = point - gridData.gridAnchor;
        Cell cell;
        cell.x = Mathf.FloorToInt(p.x / gridData.cellSize);
        cell.z = Mathf.FloorToInt(p.z / gridData.cellSize);
        return cell;
    }
    public bool GetCellCenterXZAtPoint(Vector3 point, out Vector3 center) {
        Cell cell;
        // The center is computed even for an unused or off-grid cell; only the return value
        // reports that.
        bool valid = GetCellAtPoint(point, out cell);
        center = GetCellCenterXZ(cell);
        return valid;
    }
    public Vector3 GetCellCenterXZ(Cell cell) {
        Vector3 result = gridData.gridAnchor + new Vector3(cell.x * gridData.cellSize + gridData.cellSize * .5f,
            0.0f, cell.z * gridData.cellSize + gridData.cellSize * .5f);
        // y is forced to 0, discarding the anchor's height, so the result lies on the XZ plane
        // only.
        result.y = 0;
        return result;
    }
    public Vector3 GetCellNormal(Cell cell) {
        Vector3[] corners = GetCellCorners(cell);
        // The normal is the cross product of the two diagonals, top-left minus bottom-right with
        // top-right minus bottom-left. For a flat cell of size s this is (0, 2s², 0), which
        // normalizes to up.
        Vector3 v1 = corners[2] - corners[0];
        Vector3 v2 = corners[3] - corners[1];
        return Vector3.Cross(v2, v1).normalized;
    }
    public bool GetCellCenterPoint(Cell cell, out Vector3 center) {
        // The center is the mean of the four stored corners, so its height follows the sampled
        // terrain. center stays zero when the result is false.
        center = Vector3.zero;
        if (IsCellUnused(cell)) {
            return false;
        }
        Vector3[] corners = GetCellCorners(cell);
        for (int i = 0; i < corners.Length; i++) {
            center += corners[i];
        }
        center /= (float) corners.Length;
        return true;
    }
    public Vector3 GetCellCenterPointUnsafe(Cell cell) {
        if (IsCellUnused(cell)) {
            throw new GameException("Cell is unused.");
        }
        Vector3 center = Vector3.zero;
        Vector3[] corners = GetCellCorners(cell);
        for (int i = 0; i < corners.Length; i++) {
            center += corners[i];
        }
        center /= (float) corners.Length;
        return center;
    }
    public bool GetApproximatedPositionInCell(Vector3 point, out Vector3 positionInCell) {
        CellF cell;
        if (!GetCellFAtPoint(point, out cell)) {
            positionInCell = Vector3.zero;
            return false;
        }

        return GetApproximatedPositionInCell(cell, out positionInCell);
    }

    /// <summary>
    /// Gets the approximated position in cell.
    /// </summary>
    /// <param name="cell">The cell.</param>
    /// <param name="positionInCell">The position in cell.</param>
    /// <returns><c>false</c> if cell is unused. <c>true</c> otherwise.</returns>
    public bool GetApproximatedPositionInCell(CellF cell, out Vector3 positionInCell) {
        positionInCell = Vector3.zero;
        Cell iCell = (Cell) cell;
        if (IsCellUnused(iCell)) {
            return false;
        }
        Vector3[] corners = GetCellCorners(iCell);
        // fx and fz are the fractional offsets of cell from iCell and serve as bilinear weights.
        // The bottom edge blends bottom-left to bottom-right, the top edge blends top-left to
        // top-right, and then the two are blended along z. Example: if iCell is (3, 7) for (3.25,
        // 7.5), fx is 0.25 and fz is 0.5.
        float fx = cell.x - iCell.x;
        float fz = cell.z - iCell.z;
        Vector3 bot = corners[0] * (1 - fx) + corners[1] * fx;
        Vector3 top = corners[3] * (1 - fx) + corners[2] * fx;
        positionInCell = bot * (1 - fz) + top * fz;
        return true;
    }
    public Vector3 GetCellCorner(Cell cell, bool right, bool top) {
        // There is no bounds check. Cells with x in 0..xRes - 1 and z in 0..zRes - 1 stay inside
        // the corner array.
        int xOff = right ? 1 : 0;
        int zOff = top ? 1 : 0;
        return cornerPts[cell.x + xOff, cell.z + zOff];
    }
    public void SetCellCorner(Cell cell, bool right, bool top, Vector3 value) {
        // Corners are shared, so writing one also moves the matching corner of up to three
        // adjacent cells. For example, the top-right corner of (2, 3) is the bottom-left corner of
        // (3, 4).
        int xOff = right ? 1 : 0;
        int zOff = top ? 1 : 0;
        cornerPts[cell.x + xOff, cell.z + zOff] = value;
    }
    /// <summary>
    /// Gets the corners. Order is: bottom-left, bottom-right, top-right, top-left.
    /// </summary>
    /// <param name="cell">The cell.</param>
    public Vector3[] GetCellCorners(Cell cell) {
        Vector3[] corners = new Vector3[4];
        corners[0] = GetCellCorner(cell, false, false);
        corners[1] = GetCellCorner(cell, true, false);
        corners[2] = GetCellCorner(cell, true, true);
        corners[3] = GetCellCorner(cell, false, true);
        return corners;
    }

    public void SetCell(Cell cell, CellState cellState, Vector3 bottomLeft, Vector3 topLeft,
            Vector3 topRight, Vector3 bottomRight) {
        if (!IsCellInBounds(cell)) {
            throw new GameException("Cell is out of terrai bounds.");
        }
        gridCellsValidity[cell.x, cell.z] = cellState;

        // Only the hit flag at the cell's bottom-left corner index is updated; the flags of the
        // other three corners are left as they are.
        hitResults[cell.x, cell.z] = cellState != CellState.Unused;
        SetCellCorner(cell, false, false, bottomLeft);
        SetCellCorner(cell, true , false, bottomRight);
        SetCellCorner(cell, true , true , topRight);
        SetCellCorner(cell, false, true , topLeft);
    }

    #region "Optimized" methods for validity checking within structures positioning
    public bool IsPlacementValid(ValidityMask validityMask, Cell cell, float acceptableOverflow, 
            float acceptableUnderflow, bool skipAlreadyUnusable) {
        // The reference height is the highest corner of the pivot cell. Each considered mask cell
        // must be Valid (off-grid fails), and every corner must lie no more than
        // acceptableOverflow above and no more than acceptableUnderflow below that height.
        // Example: reference 10, overflow 0.5 and underflow 1 accept 10.3 and 9.2 but reject 8.8.
        CellState[,] mask = validityMask.mask;
        Cell anchorCell = validityMask.localPivotCell;
        float anchorY = float.MinValue;

        // The pivot cell's corners are read without a bounds check, so the cell must lie inside
        // the grid.
        Vector3[] corners = GetCellCorners(cell);
        for (int i = 0; i < corners.Length; i++) {
            anchorY = Mathf.Max(corners[i].y, anchorY);
        }

        for (int z = 0; z < mask.GetLength(1); z++) {
            for (int x = 0; x < mask.GetLength(0); x++) {
                // With skipAlreadyUnusable false, every mask entry, Unused ones included, must
                // cover a Valid cell.
                if (skipAlreadyUnusable && mask[x, z] == CellState.Unused) {
                    continue;
                }
                Cell current = new Cell(cell.x - anchorCell.x + x, cell.z - anchorCell.z + z);
                if (!IsCellValid(current)) {
                    return false;
                }
                corners = GetCellCorners(current);
                bool overflow = true, underflow = true;
                for (int i = 0; i < corners.Length; i++) {
                    float diff = corners[i].y - anchorY;
                    if (diff >= 0 && diff > acceptableOverflow) {
                        overflow = false;
                    }
                    if (diff <= 0 && -diff > acceptableUnderflow) {
                        underflow = false;
                    }
                }
                if (!(overflow && underflow)) {
                    return false;
                }
            }
        }
        return true;
    }
    public void GetMinMaxHeight(ValidityMask validityMask, Cell cell, bool skipInvalid, bool skipUnused,
            out float min, out float max) {
        // Only corners of Valid cells count. If none qualify, min stays float.MaxValue and max
        // stays float.MinValue, so min > max signals an empty result.
        min = float.MaxValue;
        max = float.MinValue;
        Cell pivot = validityMask.localPivotCell;
        CellState[,] cs = validityMask.mask;

        for (int z = 0; z < cs.GetLength(1); z++) {
            for (int x = 0; x < cs.GetLength(0); x++) {
                if (skipUnused && cs[x, z] == CellState.Unused) {
                    continue;
                }
                if (skipInvalid && cs[x, z] == CellState.Invalid) {
                    continue;
                }
                Cell c = new Cell(cell.x - pivot.x + x, cell.z - pivot.z + z);
                if (!IsCellValid(c)) {
                    continue;
                }

                Vector3[] corners = GetCellCorners(c);
                for (int i = 0; i < corners.Length; i++) {
                    min = Mathf.Min(corners[i].y, min);
                    max = Mathf.Max(corners[i].y, max);
                }
            }
        }
    }
    public void IncludeTerrainInValidityMask(ValidityMask validityMask, Cell cell, bool skipInvalidInMask,
            bool skipUnusedInMask) {
        // Passing int.MaxValue as both limits makes the height test pass for any height difference
        // below that value, so entries simply take the terrain state.
        IncludeTerrainInValidityMask(validityMask, cell, int.MaxValue, int.MaxValue, skipInvalidInMask, skipUnusedInMask);
    }
    public void IncludeTerrainInValidityMask(ValidityMask validityMask, Cell cell, float acceptableOverflow,
            float acceptableUnderflow, bool skipInvalidInMask, bool skipUnusedInMask) {
        // Overwrites each considered mask entry with the terrain state of its cell (Unused off the
        // grid), downgrading Valid to Invalid when a corner leaves the height band around the
        // pivot cell's highest corner. This can raise an entry to Valid. Running it after
        // PlacementGrid.IncludePlacementInValidityMask therefore erases that method's Invalid
        // marks unless skipInvalidInMask is true.
        CellState[,] cs = validityMask.mask;
        Cell pivot = validityMask.localPivotCell;
        float anchorY = float.MinValue;

        Vector3[] corners = GetCellCorners(cell);
        for (int i = 0; i < corners.Length; i++) {
            anchorY = Mathf.Max(corners[i].y, anchorY);
        }

        for (int z = 0; z < cs.GetLength(1); z++) {
            for (int x = 0; x < cs.GetLength(0); x++) {
                if (skipUnusedInMask && cs[x, z] == CellState.Unused) {
                    continue;
                }
                if (skipInvalidInMask && cs[x, z] == CellState.Invalid) {
                    continue;
                }
                Cell current = new Cell(cell.x - pivot.x + x, cell.z - pivot.z + z);
                CellState state = GetCellState(current);
                if (state == CellState.Valid) {
                    corners = GetCellCorners(current);
                }
                if (state == CellState.Valid) {
                    bool overflow = true, underflow = true;
                    for (int i = 0; i < corners.Length; i++) {
                        float diff = corners[i].y - anchorY;
                        if (diff >= 0 && diff > acceptableOverflow) {
                            overflow = false;
                        }
                        if (diff <= 0 && -diff > acceptableUnderflow) {
                            underflow = false;
                        }
                    }
                    if (!(overflow && underflow)) {
                        state = CellState.Invalid;
                    }
                }
                cs[x, z] = state;
            }
        }
    }
    #endregion

    #region "unsafe"/perfomance methods
    /// <summary>
    /// There is no bounds checking. Erosion calls this only for in-grid cells.
    /// </summary>
    public void SetCellValidity(Cell cell, CellState validity) {
        SetCellValidity(cell.x, cell.z, validity);
    }
    public void SetCellValidity(int x, int z, CellState validity) {
        gridCellsValidity[x, z] = validity;
    }
    #endregion

    /// <summary>
    /// A stateful hit test for one quad probe: it tracks the lowest and highest hit since the last
    /// Reset.
    /// </summary>
    private class QuadRaycastCondition {
        private Vector3 relativeCellCenter;
        private float maxProbedQuadPointsYDifference;
        private float maxProbedQuadPointsFromRelativeCellCenterLowerYDifference;
        private float minY, maxY;
        private bool firstRay = true;

        public QuadRaycastCondition(Vector3 relativeCellCenter, float maxProbedQuadPointsFromRelativeCellCenterLowerYDifference,
                float maxProbedQuadPointsYDifference) {
            this.relativeCellCenter = relativeCellCenter;
            this.maxProbedQuadPointsFromRelativeCellCenterLowerYDifference = maxProbedQuadPointsFromRelativeCellCenterLowerYDifference;
            this.maxProbedQuadPointsYDifference = maxProbedQuadPointsYDifference;
            Reset();
        }

        public void Reset() {
            firstRay = true;
        }

        /// <summary>
        /// The first hit only sets the range, so only the downslope test applies to it; later hits
        /// fail when the spread exceeds the limit. The downslope test fails when the lowest hit is
        /// more than the limit below the center. Example: center y 5, limit 0.5 and a hit at 4.3
        /// give 0.7, which fails.
        /// </summary>
        public bool Condition(RaycastHit hitInfo) {
            if (firstRay) {
                firstRay = false;
                minY = maxY = hitInfo.point.y;
            }
            else {
                minY = Math.Min(minY, hitInfo.point.y);
                maxY = Math.Max(maxY, hitInfo.point.y);
                if (maxY - minY > maxProbedQuadPointsYDifference) {
                    return false;
                }
            }
            if (relativeCellCenter.y - minY > maxProbedQuadPointsFromRelativeCellCenterLowerYDifference) {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// A plain settings object. The grid stores the reference, so later changes to its fields
    /// affect queries that read gridData.
    /// </summary>
    public class TerrainGridGenerationData {
        public Vector3 gridAnchor;
        public float cellSize;
        public int xRes;
        public int zRes;
        public Vector3 rayDirection;
        public float rayDistance;
        public float maxCellCornersYDifference;
        /// <summary>
        /// Must be at least 2 whenever a sub-quad probe runs, since RaycastQuadUnsafe throws
        /// otherwise.
        /// </summary>
        public int erodeRaysResolution;
        public float erodeMaxNeighbourCellYDownslopeDifference;
        public bool erodeOrthogonalCheck;
        public bool erodeDiagonalCheck;
        public LayerMask layers;


    }
}
