/*
 * Pairs a world-space Vector3 with a flag saying whether that point is targeted. Both are set once
 * in the constructor.
 */
using UnityEngine;

public class PointChangedMessage 
{
    #region Properties

    #region Point
    public Vector3 Point { get; protected set; }
    #endregion Point

    #region IsPointTargeted
    public bool IsPointTargeted { get; protected set; }
    #endregion IsPointTargeted

    #endregion Properties

    #region Constructors

    #region PointChangedMessage
    public PointChangedMessage(Vector3 point, bool isPointTargeted)
    {
        Point = point;
        // Vector3 is a struct, so the message keeps its own copy of the point.
        IsPointTargeted = isPointTargeted;
    }
    #endregion PointChangedMessage

    #endregion Constructors
}
