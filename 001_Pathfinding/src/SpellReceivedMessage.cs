/// <summary>
/// Сообщение, оповещающее, что на юнита действует заклинание
/// </summary>
public class SpellReceivedMessage<T> 
{
    #region Properties

    #region Target
    public T Target { get; protected set; }
    #endregion Target

    #endregion Properties


    #region Constructors

    #region DamageCausedMessage
    /// <summary>
    /// The target type is open. Null is accepted when T is a reference type.
    /// </summary>
    public SpellReceivedMessage(T target)
    {
        Target = target;
    }
    #endregion DamageCausedMessage

    #endregion Constructors

}
