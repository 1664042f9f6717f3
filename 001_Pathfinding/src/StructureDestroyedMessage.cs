/// <summary>
/// Carries the destroyed IStructure, stored as given; only subclasses can replace it after
/// construction.
/// </summary>
public class StructureDestroyedMessage 
{
    #region Properties

    #region Structure
    public IStructure Structure { get; protected set; }
    #endregion Structure

    #endregion Properties

    #region Constructors

    #region OuturrentStructureUpgradedMessageppedMessage
    public StructureDestroyedMessage(IStructure structure)
    {
        Structure = structure;
    }
    #endregion OuturrentStructureUpgradedMessageppedMessage

    #endregion Constructors
}
