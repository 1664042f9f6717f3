/// <summary>
/// Carries one RotationDirection value, set in the constructor and changeable afterwards only by
/// subclasses.
/// </summary>
public class RotationMessage 
{
    #region Properties

    #region RotationDirection
    public RotationDirection RotationDirection { get; protected set; }
    #endregion RotationDirection

    #endregion Properties

    #region Constructors

    #region RotationMessage
    public RotationMessage(RotationDirection rotationDirection)
    {
        RotationDirection = rotationDirection;
    }
    #endregion RotationMessage

    #endregion Constructors

}
