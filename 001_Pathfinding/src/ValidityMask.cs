/*
 * A 2D grid of CellState values indexed [x, z], together with a pivot cell that places the grid
 * onto other cell positions. It can be built filled, from an existing array, or from a mesh. It
 * can then be rotated by quarter turns, padded with a margin and remapped, and the pivot is kept
 * in step. ToRealCellArray and GetCellsAround translate local cells by adding realCell minus the
 * pivot. The array constructor and GetMask share the array by reference, while Copy clones it.
 */
using System;
using System.Collections.Generic;

public class ValidityMask
{
    /// <summary>
    /// Mask coordinates that line up with realCell in ToRealCellArray and GetCellsAround. Rotations
    /// and AddMargin adjust it along with the array.
    /// </summary>
    public Cell            localPivotCell;
    public CellState[,]    mask;

    /// <summary>
    /// Leaves mask unset; only Copy uses it, and Copy fills both fields.
    /// </summary>
    protected ValidityMask() { }

    public ValidityMask(int sizeX, int sizeZ, CellState val, Cell localPivotCell)
    {
        this.localPivotCell = localPivotCell;

        // The first dimension is x and the second is z throughout the class.
        this.mask = new CellState[sizeX, sizeZ];
        for (int z = 0; z < this.mask.GetLength(1); ++z)
        {
            for (int x = 0; x < this.mask.GetLength(0); ++x)
            {
                this.mask[x, z] = val;
            }
        }
    }

    public ValidityMask(CellState[,] mask, Cell localPivot)
    {
        if (mask == null)
        {
            throw new System.ArgumentNullException("mask");
        }
        this.mask = mask;
        this.localPivotCell = localPivot;
    }

    public ValidityMask(UnityEngine.Mesh usabilityMaskMesh, float cellSize)
    {
        bool[,] boolMask = MeshUtils.CalculateGridMaskFromMesh(usabilityMaskMesh, cellSize, out this.localPivotCell);
        this.mask = ValidityMaskUtils.BoolMaskToCellStateMask(boolMask, CellState.Valid, CellState.Unused);
    }

    /// <summary>
    /// The pivot is recomputed from the old mask's size before the rotated array replaces it.
    /// Example: in a mask 3 wide in x and 2 in z, pivot (0,0) becomes x = 2 - 0 - 1 = 1, z = 0,
    /// giving (1,0).
    /// </summary>
    public void RotateCCW()
    {
        Cell oldPivot = this.localPivotCell;
        this.localPivotCell.z = this.localPivotCell.x;
        this.localPivotCell.x = this.mask.GetLength(1) - oldPivot.z - 1;

        this.mask = Array2DUtils.RotateOnceDirRow(this.mask);
    }

    /// <summary>
    /// The mirror of RotateCCW, using the old x size. Example: in a 3-by-2 mask, pivot (0,1)
    /// becomes x = 1, z = 3 - 0 - 1 = 2.
    /// </summary>
    public void RotateCW()
    {
        Cell oldPivot = this.localPivotCell;
        this.localPivotCell.x = this.localPivotCell.z;
        this.localPivotCell.z = this.mask.GetLength(0) - oldPivot.x - 1;

        this.mask = Array2DUtils.RotateOnceDirCol(this.mask);
    }

    public ValidityMask Copy()
    {
        ValidityMask clone = new ValidityMask();
        // Clone gives a separate array of values, so ChangeCellsState or AddMargin on the copy
        // leaves this mask unchanged.
        clone.mask = this.mask.Clone() as CellState[,];
        clone.localPivotCell = this.localPivotCell;
        return clone;
    }

    public bool SameSize(ValidityMask validityMask)
    {
        if (validityMask == null)
        {
            return false;
        }
        if (this.mask.GetLength(0) != validityMask.mask.GetLength(0))
        {
            return false;
        }
        if (this.mask.GetLength(1) != validityMask.mask.GetLength(1))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Equal means the same dimensions and every cell equal; pivots are not compared.
    /// </summary>
    public bool Compare(ValidityMask validityMask)
    {
        if (validityMask == null)
        {
            return false;
        }
        if (!this.SameSize(validityMask))
        {
            return false;
        }
        for (int z = 0; z < this.mask.GetLength(1); ++z)
        {
            for (int x = 0; x < this.mask.GetLength(0); ++x)
            {
                if (this.mask[x, z] != validityMask.mask[x, z])
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Grows each side by marginSize. Each selected cell (Valid when forValid, Invalid when
    /// forInvalid) stamps a (2m+1)-square of marginValue centred on its shifted position. Cells no
    /// stamp reaches keep the enum's default value. Example: a 1x1 Valid mask with margin 1 and
    /// forValid becomes 3x3 marginValue, the centre is restored to Valid, and the pivot moves from
    /// (0,0) to (1,1).
    /// </summary>
    public void AddMargin(int marginSize, bool forValid, bool forInvalid, CellState marginValue)
    {
        CellState[,] newMask = new CellState[this.mask.GetLength(0) + marginSize * 2, this.mask.GetLength(1) + marginSize * 2];
        for (int z = 0; z < this.mask.GetLength(1); ++z)
        {
            for (int x = 0; x < this.mask.GetLength(0); ++x)
            {
                if ((forValid && this.mask[x, z] == CellState.Valid) || (forInvalid && this.mask[x, z] == CellState.Invalid))
                {
                    for (int dz = -marginSize; dz <= marginSize; ++dz)
                    {
                        for (int dx = -marginSize; dx <= marginSize; ++dx)
                        {
                            newMask[x + dx + marginSize, z + dz + marginSize] = marginValue;
                        }
                    }
                }
            }
        }
        // This second pass runs after all stamping so that original non-Unused cells overwrite the
        // margin. Only Unused or new cells keep marginValue.
        for (int z = 0; z < this.mask.GetLength(1); ++z)
        {
            for (int x = 0; x < this.mask.GetLength(0); ++x)
            {
                if (this.mask[x, z] != CellState.Unused)
                {
                    newMask[x + marginSize, z + marginSize] = this.mask[x, z];
                }
            }
        }
        this.localPivotCell.x += marginSize;
        this.localPivotCell.z += marginSize;
        this.mask = newMask;
    }

    public bool IncludeCellsWithCellState(CellState cellState)
    {
        for (int z = 0; z < this.mask.GetLength(1); ++z)
        {
            for (int x = 0; x < this.mask.GetLength(0); ++x)
            {
                if (this.mask[x, z] == cellState)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public Cell[] ToCellArray(CellState forValue)
    {
        List<Cell> cellList = new List<Cell>();

        for (int z = 0; z < this.mask.GetLength(1); ++z)
        {
            for (int x = 0; x < this.mask.GetLength(0); ++x)
            {
                if (this.mask[x, z] == forValue)
                {
                    cellList.Add(new Cell(x, z));
                }
            }
        }

        return cellList.ToArray();
    }

    /// <summary>
    /// Shifts every local cell so that the pivot lands on realCell. Example: with pivot (1,1) and
    /// realCell (10,5), local (0,0) becomes (9,4).
    /// </summary>
    public Cell[] ToRealCellArray(Cell realCell, CellState forValue)
    {
        Cell[] cells = this.ToCellArray(forValue);

        Cell diffCell = realCell - this.localPivotCell;
        for (int i = 0; i < cells.Length; i++)
        {
            cells[i] += diffCell;
        }

        return cells;
    }

    /// <summary>
    /// Returns the live array, so writes to it change this mask.
    /// </summary>
    public CellState[,] GetMask()
    {
        return this.mask;
    }

    public bool IsEmpty()
    {
        return (this.mask.GetLength(0) == 0) || (this.mask.GetLength(1) == 0);
    }

    public int CellsCountOfType(CellState cellState)
    {
        if ((object)this.mask == null)
        {
            return 0;
        }

        int sizeX = this.mask.GetLength(0);
        int sizeZ = this.mask.GetLength(1);
        int counter = 0;

        for (int z = 0; z < sizeZ; ++z)
        {
            for (int x = 0; x < sizeX; ++x)
            {
                if (this.mask[x, z] == cellState)
                {
                    ++counter;
                }
            }
        }

        return counter;
    }

    /// <summary>
    /// Collects the 8-neighbours of every cell in the given state that are not themselves in that
    /// state, translated to real cells. The HashSet removes shared neighbours, and the result order
    /// is unspecified. Example: a 1x1 mask with pivot (0,0), realCell (5,5) and that one cell in
    /// the state returns the 8 cells around (5,5).
    /// </summary>
    public Cell[] GetCellsAround(Cell realCell, CellState aroundCellsWithState)
    {
        if ((object)this.mask == null)
        {
            return new Cell[0];
        }

        int sizeX = this.mask.GetLength(0);
        int sizeZ = this.mask.GetLength(1);
        Cell diffCell = realCell - this.localPivotCell;

        HashSet<Cell> aroundHashSet = new HashSet<Cell>();

        for (int z = 0; z < sizeZ; ++z)
        {
            for (int x = 0; x < sizeX; ++x)
            {
                if (this.mask[x, z] != aroundCellsWithState)
                {
                    continue;
                }
                
                for (int dz = -1; dz < 2; ++dz)
                {
                    for (int dx = -1; dx < 2; ++dx)
                    {
                        if (dx == 0 && dz == 0)
                        {
                            continue;
                        }
                        
                        int cx = x + dx;
                        int cz = z + dz;
                        
                        // Neighbours outside the grid are never indexed but are still added, so
                        // the border can extend one cell beyond the mask.
                        bool isCorrect = true;
                        isCorrect &= !((cx < 0) || (cx >= sizeX));
                        isCorrect &= !((cz < 0) || (cz >= sizeZ));
                        if (isCorrect && (this.mask[cx, cz] == aroundCellsWithState))
                        {
                            continue;
                        }

                        Cell cell = new Cell(cx + diffCell.x, cz + diffCell.z);
                        aroundHashSet.Add(cell);
                    }
                }
            }
        }

        Cell[] validCells = new Cell[aroundHashSet.Count];
        aroundHashSet.CopyTo(validCells);
        return validCells;
    }

    /// <summary>
    /// Remaps the three states in place; any other value stays as it is.
    /// </summary>
    public void ChangeCellsState(CellState newStateForOldValid, CellState newStateForOldUnused, CellState newStateForOldInvalid)
    {
        int sizeX = this.mask.GetLength(0);
        int sizeZ = this.mask.GetLength(1);

        for (int z = 0; z < sizeZ; ++z)
        {
            for (int x = 0; x < sizeX; ++x)
            {
                switch (this.mask[x, z])
                {
                    case CellState.Valid:
                        this.mask[x, z] = newStateForOldValid;
                        break;
                    case CellState.Unused:
                        this.mask[x, z] = newStateForOldUnused;
                        break;
                    case CellState.Invalid:
                        this.mask[x, z] = newStateForOldInvalid;
                        break;
                }
            }
        }
    }
}
