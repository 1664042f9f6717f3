/// <summary>
/// Generic placing menu
/// </summary>
public class PlacingOrdersMenuModel : OrdersMenuModel
{
    #region Constructors and destructors


    /// <summary>
    /// Defaults to including the cancel button.
    /// </summary>
    public PlacingOrdersMenuModel() : this(true)
    {
    }

    /// <summary>
    /// Item order is an empty caption, rotate clockwise, rotate counter-clockwise, then the
    /// optional cancel. The caption starts null and is exposed through CaptionOrdersMenuItem, so
    /// callers can set its Text afterwards.
    /// </summary>
    public PlacingOrdersMenuModel(bool cancelButton)
    {
        CaptionOrdersMenuItem = new CaptionOrdersMenuItem(null);
        Add(CaptionOrdersMenuItem);

        StructureRotationGUIModel _rotateCwBuildingModel = new StructureRotationGUIModel(RotationDirection.CW);
        Add(new OrdersMenuModelItem(OrdersMenuGUIModels.OrdersMenuRotateCW, _rotateCwBuildingModel));

        StructureRotationGUIModel _rotateCcwBuildingModel = new StructureRotationGUIModel(RotationDirection.CCW);
        Add(new OrdersMenuModelItem(OrdersMenuGUIModels.OrdersMenuRotateCCW, _rotateCcwBuildingModel));
        
        if (cancelButton)
        {
            CancelGUIModel _cancelGUIModel = new CancelGUIModel();
            
            Add(new OrdersMenuModelItem(OrdersMenuGUIModels.OrdersMenuCancel, _cancelGUIModel));
        }
    }

    #endregion

    #region Public properties

    /// <summary>
    /// Gets the caption orders menu item.
    /// </summary>
    /// <value>
    /// The caption orders menu item.
    /// </value>
    public CaptionOrdersMenuItem CaptionOrdersMenuItem { get; protected set; }
    #endregion
}
