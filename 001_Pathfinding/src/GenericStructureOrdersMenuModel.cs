/// <summary>
/// Generic building orders menu
/// </summary>
public class GenericStructureOrdersMenuModel : OrdersMenuModel
{
    #region Constuctors and destructors

    /// <summary>
    /// Items go in fixed order: a caption with name and level, then cancel, then demolish only when
    /// destroyable is true.
    /// </summary>
    public GenericStructureOrdersMenuModel(IStructure structure, bool destroyable)
       
    {
        string _captionFormat = GameRoot.Instance.Config.OrdersMenuStructuresCaptionFormat;
        Add(new StructuresCaptionOrdersMenuItem(structure));

        Add(new CancelButtonOrdersMenuItem());
        
        if (destroyable)
        {
            Add(new DemolishStructureOrdersMenuItem(structure));
        }
    }
    #endregion
}
