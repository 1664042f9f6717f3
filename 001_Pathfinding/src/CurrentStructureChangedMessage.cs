/*
 * Announces the structure GameObject now current, together with its StructureOrientation. Both
 * values are set once in the constructor, and only subclasses can change them.
 */
using UnityEngine;

public class CurrentStructureChangedMessage
{
    #region Properties

    #region Structure
    public GameObject Structure { get; protected set; }
    #endregion Structure

    #region StructureOrientation
    public StructureOrientation StructureOrientation { get; protected set; }
    #endregion StructureOrientation

    #endregion Properties

    #region Constructors

    #region CurrentStructureChangedMessage
    public CurrentStructureChangedMessage(GameObject structure, StructureOrientation orientation)
    {
        Structure = structure;
        StructureOrientation = orientation;
    }
    #endregion CurrentStructureChangedMessage

    #endregion Constructors
}
