/// <summary>
/// Cancel button orders menu
/// </summary>
public class CancelButtonOrdersMenuItem : OrdersMenuModelItem
{
    #region Constructors and destructors

    /// <summary>
    /// Every cancel item gets its own new CancelGUIModel.
    /// </summary>
    public CancelButtonOrdersMenuItem() : base(OrdersMenuGUIModels.OrdersMenuCancel, new CancelGUIModel())
    {
    }
    #endregion
}
