/// <summary>
/// Сообщение об изменении числа перевезённых грузов
/// </summary>
public class SpaceportStoredCargoChangedMessage
{
    #region Properties

    #region Spaceport
    /// <summary>
    /// Only the spaceport reference travels; the message has no count of its own, so any cargo
    /// figure has to be read from ISpaceport.
    /// </summary>
    public ISpaceport Spaceport{ get; protected set; }
    #endregion Spaceport

    #endregion Properties

    #region Constructors

    #region SpaceportStoredCargoChangedMessage
    public SpaceportStoredCargoChangedMessage(ISpaceport spaceport)
    {
        // Stored without a null check.
        Spaceport = spaceport;

    }
    #endregion SpaceportStoredCargoChangedMessage

    #endregion Constructors
}
