/// <summary>
/// GUI model identifiers for the orders menu buttons and caption.
/// </summary>
public enum OrdersMenuGUIModels
{
    OrdersMenuRotateCW,
    OrdersMenuRotateCCW,
    OrdersMenuCaption,
    OrdersMenuCancel,
    OrdersMenuUpgade,
    OrdersMenuBack,
    OrdersMenuDemolish,
    OrdersMenuOnOff
}
