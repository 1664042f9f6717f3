/// <summary>
/// Pairs a MessangerMessage tag with the destroyed object, which is stored as plain object.
/// GetObject returns it untyped and GetMessageType returns the tag.
/// </summary>
public class DestroyedMessage
{
    #region Fields

    private MessangerMessage messageType;

    private object destroyedObject;

    #endregion Fields


    #region Constructors

    public DestroyedMessage(MessangerMessage messageType, object destroyedObject)
    {
        this.messageType = messageType;
        this.destroyedObject = destroyedObject;
    }

    #endregion Constructors


    #region Methods

    public object GetObject()
    {
        return destroyedObject;
    }

    public MessangerMessage GetMessageType()
    {
        return messageType;
    }

    #endregion Methods

}

/// <summary>
/// Typed variant: the constructor accepts only a T, so the stored object is a T or null.
/// </summary>
public class DestroyedMessage<T> : DestroyedMessage
    where T : class
{
    #region Constructors

    public DestroyedMessage(MessangerMessage messageType, T destroyedObject) 
        : base(messageType, destroyedObject) { }

    #endregion Constructors


    #region Methods

    /// <summary>
    /// This method hides the base one with new, so the typed result comes back only when the static
    /// type is DestroyedMessage&lt;T&gt;. The as cast returns null rather than throwing.
    /// </summary>
    public new T GetObject()
    {
        return base.GetObject() as T;
    }

    #endregion Methods
}
