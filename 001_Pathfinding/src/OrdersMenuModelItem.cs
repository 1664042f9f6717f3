/// <summary>
/// Orders menu item
/// </summary>
public class OrdersMenuModelItem : Destroyable, IOrdersMenuModelItem
{
    #region Constructors and destructors

    /// <summary>
    /// The name may be null, but the model must not be; throws ArgumentNullException otherwise.
    /// </summary>
    public OrdersMenuModelItem(string guiModelName, GUIModel guiModel)
    {
        if (guiModel == null)
        {
            throw new System.ArgumentNullException("guiModel");
        }

        GUIModelName = guiModelName;
        GUIModel = guiModel;
    }

    /// <summary>
    /// The enum's ToString() becomes the name, e.g. OrdersMenuCancel gives "OrdersMenuCancel".
    /// </summary>
    public OrdersMenuModelItem(System.Enum guiModelNameEnum, GUIModel guiModel) : this(guiModelNameEnum.ToString(), guiModel)
    {
    }
    #endregion

    #region Public properties

    /// <summary>
    /// Gets the name of the UI model.
    /// </summary>
    /// <value>
    /// The name of the UI model.
    /// </value>
    public string GUIModelName { get; protected set; }

    /// <summary>
    /// Gets the UI model.
    /// </summary>
    /// <value>
    /// The UI model.
    /// </value>
    public GUIModel GUIModel { get; protected set; }
    #endregion
}
