/// <summary>
/// Сообщение о том что на карте появился новый запах
/// </summary>
public class SmellAppearedMessage
{
    #region Properties

    #region Smell
    public ISmell Smell { get; protected set; }
    #endregion Smell

    #endregion Properties

    #region Constructors

    #region SmellAppearedMessage
    /// <summary>
    /// Unlike the fruit, gem and rock messages, this one accepts a null smell.
    /// </summary>
    public SmellAppearedMessage(ISmell newSmell)
    {
        Smell = newSmell;
    }
    #endregion SmellAppearedMessage

    #endregion Constructors
}
