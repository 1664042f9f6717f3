/// <summary>
/// Сообщение об удалении чего-либо из строения
/// </summary>
public class StructureRemovedMessage 
{
    #region Properties

    #region Structure
    /// <summary>
    /// Holds the IStructure that something was removed from.
    /// </summary>
    public IStructure Structure { get; protected set; }
    #endregion Structure

    #endregion Properties

    #region Constructors

    #region CoinRemovedMessage
    /// <summary>
    /// Stores the reference as given; null is not rejected.
    /// </summary>
    public StructureRemovedMessage(IStructure structure)
    {
        Structure = structure;
    }
    #endregion CoinRemovedMessage

    #endregion Constructors

}
