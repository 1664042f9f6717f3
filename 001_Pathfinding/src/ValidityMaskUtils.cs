using System;
using UnityEngine;
using System.Linq;
using Object=System.Object;

/// <summary>
/// Helpers for rotating and combining CellState grids used as building placement masks.
/// </summary>
public class ValidityMaskUtils
{
    //Could be used in the future to merge different ValidityMasks (which especfic CellStates
    //we want to prioritize depending on the ValidityMasks merged) 
    public static CellState[,] walkableCombineIUVMatrix = new CellState[3, 3]
    {
        {default(CellState), default(CellState), default(CellState)},
        {default(CellState), default(CellState), default(CellState)},
        {default(CellState), CellState.Valid, default(CellState)}
    };

    public ValidityMaskUtils()
	{
	}

    /// <summary>
    /// The orientation's integer value is the number of clockwise quarter turns, for example 2
    /// gives 180 degrees. The input mask is copied and never changed.
    /// </summary>
    public static ValidityMask RotateValidityMask(ValidityMask mask, StructureOrientation orientation)
    {
        ValidityMask result = mask.Copy();
        
        for (int i = 0; i < (int)orientation; i++)
        {
            result.RotateCW();
        }

        return result;
    }

    public static ValidityMask GenerateWalkableMask(ValidityMask placementMask, ValidityMask unwalkableMask)
    {
        return Combine(placementMask, unwalkableMask, walkableCombineIUVMatrix);
    }

    /// <summary>
    /// A cell state outside the three listed values leaves that cell false.
    /// </summary>
    public static bool[,] CellStateMaskToBoolMask(CellState[,] mask, bool validValue, bool invalidValue, bool unusedValue)
    {
        bool[,] result = new bool[mask.GetLength(0), mask.GetLength(1)];
        for (int i = 0; i < mask.GetLength(1); i++)
        {
            for (int j = 0; j < mask.GetLength(0); j++)
            {
                switch (mask[j, i])
                {
                    case CellState.Valid:
                        result[j, i] = validValue;
                    break;
                    case CellState.Invalid:
                        result[j, i] = invalidValue;
                    break;
                    case CellState.Unused:
                        result[j, i] = unusedValue;
                    break;
                }
            }
        }
        return result;
    }

    public static CellState[,] BoolMaskToCellStateMask(bool[,] mask, CellState trueState, CellState falseState)
    {
        CellState[,] result = new CellState[mask.GetLength(0), mask.GetLength(1)];
        for (int i = 0; i < mask.GetLength(1); i++)
        {
            for (int j = 0; j < mask.GetLength(0); j++)
            {
                result[j, i] = mask[j, i] ? trueState : falseState;
            }
        }
        return result;
    }

    /// <summary>
    /// Adding a CellState value means changing this mapping and growing every combine matrix beyond
    /// 3x3 to match.
    /// </summary>
    public static int CellStateToCombineIUVMatrixIndex(CellState cellState)
    {
        switch (cellState)
        {
            case CellState.Invalid:
                return 0;
            case CellState.Unused:
                return 1;
            case CellState.Valid:
                return 2;
            default:
                throw new GameException("You should Not be here! Unprogrammed CellState values");
        }
    }

    /// <summary>
    /// Combines two ValidityMask classes. Use matrix correspondencyor CellStateToCombineIUVMatrixIndex to create the matrixes.
    /// 
    /// The combination will combine the positioning between local pivot cells,
    /// thus mask a and mask b should have the same local pivot cell
    /// </summary>
    /// <param name="a">first ValidityMask to combine</param>
    /// <param name="b">second ValidityMask to combine</param>
    /// <param name="invalidUnusedValidCombineMatrix">matrix a[i,j] to extract results from when both CellStates of the two masks are gonna be combined on the same cell</param>
    /// <returns></returns>
    public static ValidityMask Combine(ValidityMask a, ValidityMask b, CellState[,] invalidUnusedValidCombineMatrix)
    {
        if (a == null)
        {
            throw new ArgumentNullException("ValidityMask a");
        }
        if (b == null)
        {
            throw new ArgumentNullException("ValidityMask b");
        }
        // Cells are paired by index, so both masks need the same size and pivot for paired cells
        // to mean the same world cell.
        if(!a.SameSize(b))
        {
            throw new GameException("ValidityMasks not of the same size!");
        }

        if (a.localPivotCell != b.localPivotCell)
        {
            throw new GameException("LocalPivotCell must be same in both ValidityMasks");
        }

        CellState[,] maskA = a.GetMask();
        CellState[,] maskB = b.GetMask();
        int length0 = maskA.GetLength(0);
        int length1 = maskA.GetLength(1);
        CellState[,] maskResult = new CellState[length0, length1];

        for (int i = 0; i < length0; i++)
        {
            for (int j = 0; j < length1; j++)
            {
                int aCellStateCombineIndex = CellStateToCombineIUVMatrixIndex(maskA[i,j]);
                int bCellStateCombineIndex = CellStateToCombineIUVMatrixIndex(maskB[i,j]);

                maskResult[i,j] = invalidUnusedValidCombineMatrix[aCellStateCombineIndex, bCellStateCombineIndex];
            }
        }
        // The result keeps a's pivot, which equals b's after the check above.
        return new ValidityMask(maskResult, a.localPivotCell);
    }
}
