/*
 * Pairs a Cell with a flag saying whether that cell is targeted. Both setters are protected, so
 * after construction only subclasses can change them.
 */
using UnityEngine;

public class CellChangedMessage 
{
    #region Properties

    #region Cell
    public Cell Cell { get; protected set; }
    #endregion Cell

    #region IsCellTargeted
    public bool IsCellTargeted { get; protected set; }
    #endregion IsCellTargeted

    #endregion Properties

    #region Constructors

    #region CellChangedMessage
    /// <summary>
    /// Stores both arguments as given; a null cell is not rejected.
    /// </summary>
    public CellChangedMessage(Cell cell, bool isCellTargeted)
    {
        IsCellTargeted = isCellTargeted;
        Cell = cell;
    }
    #endregion CellChangedMessage

    #endregion Constructors

}
