/// <summary>
/// Building orders menu caption item
/// </summary>
public class StructuresCaptionOrdersMenuItem : CaptionOrdersMenuItem
{
    #region Constructors and destructors
    /// <summary>
    /// At level 1 or below only the name shows. A structure named Farm at level 3 gives "Farm 3".
    /// </summary>
    public StructuresCaptionOrdersMenuItem(IStructure structure) : base(
        structure.Level <= 1 ?
        structure.Name :
        string.Format("{0} {1}", structure.Name, structure.Level))
    {
    }
    #endregion
}
