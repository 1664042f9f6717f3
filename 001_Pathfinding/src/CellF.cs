/*
 * Float x/z position on the cell grid, with addition, subtraction and an explicit conversion down
 * to the Cell that contains it.
 */
using System;
using UnityEngine;

/// <summary>
/// Represents a cell with floats.
/// </summary>
[Serializable]
public struct CellF
{
    public float x;
    public float z;

    public CellF(float x, float z)
    {
        this.x = x;
        this.z = z;
    }

    public override string ToString()
    {
        return string.Format("CellF({0},{1})", x, z);
    }

    public static explicit operator Cell(CellF cellF)
    {
        // Floors rather than truncates, so negative coordinates land in the lower cell:
        // CellF(-0.5, 2.7) becomes Cell(-1, 2).
        return new Cell(Mathf.FloorToInt(cellF.x), Mathf.FloorToInt(cellF.z));
    }

    public static CellF operator +(CellF a, CellF b)
    {
        return new CellF(a.x + b.x, a.z + b.z);
    }

    public static CellF operator -(CellF a, CellF b)
    {
        return new CellF(a.x - b.x, a.z - b.z);
    }
}
