/*
 * Carries the world position where a movement-target indicator should appear; Vector3 is copied by
 * value into the message.
 */
using UnityEngine;

public class SpawnMovementTargetIndicatorMessage
{
    #region Properties

    #region Position
    public Vector3 Position { get; protected set; }
    #endregion Position

    #endregion Properties

    #region Constructors

    #region SpawnMovementTargetIndicatorMessage
    public SpawnMovementTargetIndicatorMessage(Vector3 position)
    {
        Position = position;
    }
    #endregion SpawnMovementTargetIndicatorMessage

    #endregion Constructors
}
