/*
 * Precomputes neighbour links over a copied set of cells, using 4-neighbourhood or 8-neighbourhood
 * when diagonals are allowed. NextConnectedCellsStartingFrom walks those links breadth-first from
 * one cell, optionally filtering each step with a connection predicate. GetAllGraphs repeats that
 * walk from every unvisited cell to split the set into connected groups. All indices refer to
 * positions in the copied Cells array.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Represents graph-type structure for Cells and its neighbour connections.
/// </summary>
public class CellsGraphs
{
    public CellsGraphs(Cell[] cellsList, bool withDiagonal)
    {
        if (cellsList == null)
        {
            throw new ArgumentNullException("cellsList");
        }

        WithDiagonal = withDiagonal;
        Cells = new Cell[cellsList.Length];
        cellsList.CopyTo(Cells, 0);
        CalculateConnectivity();
    }

    private bool WithDiagonal { get; set; }

    private Cell[] Cells { get; set; }

    /// <summary>
    /// Jagged table where CellsNeighbours[i] lists the Cells indices of every neighbour of
    /// Cells[i].
    /// </summary>
    private int[][] CellsNeighbours { get; set; }

    private void CalculateConnectivity()
    {
        // Each pass takes the last remaining cell, tests it against all earlier ones, then removes
        // it. So i is always the list's last index, list indices match Cells indices, and every
        // unordered pair is tested once and marked both ways. With 4 cells that makes 3+2+1 = 6
        // tests.
        var tempList = new List<Cell>(Cells);
        var connectivity = new bool[Cells.Length, Cells.Length];
        for (int i = tempList.Count - 1; i >= 0; i--)
        {
            Cell current = tempList[i];
            for (int j = tempList.Count - 2; j >= 0; j--)
            {
                var other = tempList[j];
                if (current.IsNeighbour(other, WithDiagonal))
                {
                    connectivity[i, j] = true;
                    connectivity[j, i] = true;
                }
            }

            tempList.RemoveAt(i);
        }

        // Turns the n-by-n boolean matrix into per-cell index arrays in ascending order, so the
        // walk reads only actual neighbours.
        this.CellsNeighbours = new int[Cells.Length][];
        var height = connectivity.GetLength(0);
        var width = connectivity.GetLength(1);

        for (int rowId = 0; rowId < height; rowId++)
        {
            var connectionIdList = new List<int>(Cells.Length);
            for (int columnId = 0; columnId < width; columnId++)
            {
                bool hasConnection = connectivity[rowId, columnId];
                if (hasConnection)
                {
                    connectionIdList.Add(columnId);
                }
            }
            this.CellsNeighbours[rowId] = connectionIdList.ToArray();
        }
    }

    public bool Contains(Cell cell)
    {
        return Extensions.Contains<Cell>(Cells, cell);
    }

    public IEnumerable<Cell> NextConnectedCellsStartingFrom(Cell cell, Func<Cell, Cell, bool> isValidConnection)
    {
        // As an iterator, this lookup and its GameException for an unknown cell only happen once
        // enumeration starts. The lookup is a linear search of Cells.
        int startCellIndex = Extensions.GetIndex(Cells, cell);
        if (startCellIndex < 0)
        {
            throw new GameException("Graph do not contain Cell: " + cell.ToString());
        }
        
        var startCellNeighbours = this.CellsNeighbours[startCellIndex];
        if (startCellNeighbours.Length == 0)
        {
            yield break;
        }

        var visitedCells = new bool[Cells.Length];
        // The start cell is marked visited so it is never yielded; GetAllGraphs adds it to the
        // group itself.
        visitedCells[startCellIndex] = true;

        var currentCellNeighbours = new List<int>(startCellNeighbours.Length);
        if (isValidConnection != null)
        {
            for (int i = 0; i < startCellNeighbours.Length; i++)
            {
                var closeCell = Cells[startCellNeighbours[i]];
                if (isValidConnection(cell, closeCell))
                {
                    currentCellNeighbours.Add(startCellNeighbours[i]);
                }
            }
        }
        else
        {
            currentCellNeighbours.AddRange(startCellNeighbours);
        }

        var nextCellNeighbours = new List<int>();
        // Each pass handles one ring of the walk. Already-visited cells are skipped, new ones are
        // yielded at once, and their neighbours, filtered by isValidConnection when given, form
        // the next ring. Duplicate queued indices are stopped by the visited check, and the loop
        // ends when a ring adds nothing.
        while (currentCellNeighbours.Count != 0)
        {
            for (int i = 0; i < currentCellNeighbours.Count; i++)
            {
                int currentCellIndex = currentCellNeighbours[i];
                if (visitedCells[currentCellIndex])
                {
                    // we have already check this one
                    continue;
                }

                visitedCells[currentCellIndex] = true;
                var currentCell = Cells[currentCellIndex];
                yield return currentCell;

                if (isValidConnection == null)
                {
                    // add all neighbours without checking
                    nextCellNeighbours.AddRange(CellsNeighbours[currentCellIndex]);
                    continue;
                }

                var closeCellsInd = CellsNeighbours[currentCellIndex];
                for (int j = 0; j < closeCellsInd.Length; j++)
                {
                    var currentCloseCell = Cells[closeCellsInd[j]];
                    if (isValidConnection(currentCell, currentCloseCell))
                    {
                        // add only the valid ones
                        nextCellNeighbours.Add(closeCellsInd[j]);
                    }
                }
            }

            currentCellNeighbours = nextCellNeighbours;
            nextCellNeighbours = new List<int>(currentCellNeighbours.Count);
        }
        yield break;
    }

    public List<List<Cell>> GetAllGraphs(Func<Cell, bool> isCellValid, Func<Cell, Cell, bool> isValidConnection)
    {
        var allGraphs = new List<List<Cell>>();
        if (Cells.Length == 0)
        {
            return allGraphs;
        }

        var visitedCells = new bool[Cells.Length];
        for (int cellId = 0; cellId < visitedCells.Length; cellId++)
        {
            if (visitedCells[cellId])
            {
                // we have already checked this one
                continue;
            }

            // Only seed cells are tested with isCellValid; cells reached by the walk are limited
            // only by isValidConnection. An invalid seed is marked visited, so it starts no group.
            if (isCellValid != null && !isCellValid(Cells[cellId]))
            {
                // mark this cell as checked
                visitedCells[cellId] = true;
                continue;
            }

            var graph = new List<Cell>(Cells.Length);
            graph.Add(Cells[cellId]);
            graph.AddRange(NextConnectedCellsStartingFrom(Cells[cellId], isValidConnection));

            // Marks every member visited so none of them seeds a further group.
            for (int i = 0; i < graph.Count; i++)
            {
                int cellIndex = Extensions.GetIndex(this.Cells, graph[i]);
                visitedCells[cellIndex] = true;
            }

            if (graph.Count > 0)
            {
                allGraphs.Add(graph);
            }
        }

        return allGraphs;
    }
}
