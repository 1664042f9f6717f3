/// <summary>
/// Caption orders menu item
/// </summary>
public class CaptionOrdersMenuItem : OrdersMenuModelItem
{
    #region Constructors and destructors

    public CaptionOrdersMenuItem(string caption) : base(OrdersMenuGUIModels.OrdersMenuCaption, new TextGUIModel(caption))
    {
    }
    #endregion

	#region Public properties
	
	/// <summary>
	/// Both accessors cast GUIModel back to the TextGUIModel made by the constructor, so edits show
	/// in that model.
	/// </summary>
	public string Text
	{
		get { return (GUIModel as TextGUIModel).Text; }
		set { (GUIModel as TextGUIModel).Text = value; }
	}
	#endregion
}
