/// <summary>
/// Demolish building orders menu item
/// </summary>
public class DemolishStructureOrdersMenuItem : OrdersMenuModelItem
{
    #region Constructors and destructors

    /// <summary>
    /// Demolition logic lives in DemolishStructureGUIModel; this only names the slot.
    /// </summary>
    public DemolishStructureOrdersMenuItem(IStructure structure) : base(OrdersMenuGUIModels.OrdersMenuDemolish, new DemolishStructureGUIModel(structure))
    {
    }
    #endregion
}
