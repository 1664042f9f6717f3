/// <summary>
/// Сообщение о том что в базу был добавлен новый структурный элемент
/// </summary>
public class StructureAddedMessage 
{
    #region Properties

    #region Structure
    public IStructure Structure{ get; protected set; }
    #endregion Structure

    #endregion Properties

    #region Constructors

    #region HardwareAddedMessage
    /// <summary>
    /// Stored unchecked. Unlike StructureUpgradedMessage, this accepts a null structure.
    /// </summary>
    public StructureAddedMessage(IStructure structure)
    {
        Structure=structure;
    }
    #endregion HardwareAddedMessage

    #endregion Constructors

}
