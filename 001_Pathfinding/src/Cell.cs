/*
 * Integer x/z grid coordinate with value equality, x-then-z ordering, a neighbour test and
 * component-wise arithmetic, so cells can be compared, sorted, hashed and offset against each
 * other.
 */
using System;

/// <summary>
/// Represents a single cell on Grid.
/// </summary>
[Serializable]
public struct Cell : IComparable<Cell>
{
    public int x;
    public int z;

    public Cell(int x, int z)
    {
        this.x = x;
        this.z = z;
    }

    public override string ToString()
    {
        return string.Format("Cell({0},{1})", x, z);
    }

    public override bool Equals(object obj)
    {
        if (!(obj is Cell))
        {
            return false;
        }

        Cell cell = (Cell)obj;
        return this.x == cell.x && this.z == cell.z;
    }

    public override int GetHashCode()
    {
        // Combines both coordinates by multiply-add so equal cells hash equally: Cell(1,2) gives
        // (17*23+1)*23+2 = 9018.
        int hash = 17;
        hash = hash * 23 + x;
        hash = hash * 23 + z;
        return hash;
    }

    public bool IsNeighbour(Cell other, bool diagonalAllowed)
    {
        // Works on the absolute difference per axis. Cell(3,4) against Cell(4,5) gives (1,1),
        // which is a neighbour only when diagonalAllowed. A cell is never its own neighbour,
        // because (0,0) matches no case.
        Cell delta = this - other;
        if (delta.x < 0)
        {
            delta.x = -delta.x;
        }

        if (delta.z < 0)
        {
            delta.z = -delta.z;
        }

        return (diagonalAllowed && (delta.x == 1 && delta.z == 1)) ||
               (delta.x == 1 && delta.z == 0) ||
               (delta.x == 0 && delta.z == 1);
    }

    public int CompareTo(Cell cell)
    {
        // Compares x first, then z, and returns only -1, 0 or 1. Cell(2,5) against Cell(2,9) has x
        // difference 0, then z difference -4, so the result is -1.
        int value = this.x - cell.x;
        if (value == 0)
        {
            value = this.z - cell.z;
        }
        return Math.Sign(value);
    }

    public static Cell operator +(Cell a, Cell b)
    {
        return new Cell(a.x + b.x, a.z + b.z);
    }

    public static Cell operator -(Cell a, Cell b)
    {
        return new Cell(a.x - b.x, a.z - b.z);
    }

    public static bool operator !=(Cell a, Cell b)
    {
        return (a.x != b.x) || (a.z != b.z);
    }

    public static bool operator ==(Cell a, Cell b)
    {
        return (a.x == b.x) && (a.z == b.z);
    }

    public static Cell operator /(Cell a, Cell b)
    {
        // Integer division truncates toward zero per axis and throws DivideByZeroException when a
        // divisor component is zero.
        return new Cell(a.x / b.x, a.z / b.z);
    }

    public static Cell operator /(Cell a, int n)
    {
        return new Cell(a.x / n, a.z / n);
    }

    public static Cell operator *(Cell a, Cell b)
    {
        return new Cell(a.x * b.x, a.z * b.z);
    }

    public static Cell operator *(Cell a, int n)
    {
        return new Cell(a.x * n, a.z * n);
    }
}
