/// <summary>
/// Pairs a MessangerMessage tag with the created object, which is stored as plain object. GetObject
/// returns it untyped and GetMessageType returns the tag.
/// </summary>
public class CreationMessage
{
    #region Fields

    private MessangerMessage messageType;

    private object createdObject;

    #endregion Fields


    #region Constructors

    public CreationMessage(MessangerMessage messageType, object createdObject)
    {
        this.messageType = messageType;
        this.createdObject = createdObject;
    }

    #endregion Constructors


    #region Methods

    public object GetObject()
    {
        return createdObject;
    }

    public MessangerMessage GetMessageType()
    {
        return messageType;
    }

    #endregion Methods

}

/// <summary>
/// The constraint T : class allows the as cast in GetObject.
/// </summary>
public class CreationMessage<T> : CreationMessage
    where T : class
{
    #region Constructors

    public CreationMessage(MessangerMessage messageType, T createdObject) 
        : base(messageType, createdObject) { }

    #endregion Constructors


    #region Methods

    /// <summary>
    /// This method hides the base one with new rather than overriding it, so the typed result comes
    /// back only when the static type is CreationMessage&lt;T&gt;. Through a CreationMessage
    /// variable, the object comes back untyped.
    /// </summary>
    public new T GetObject()
    {
        return base.GetObject() as T;
    }

    #endregion Methods

}
