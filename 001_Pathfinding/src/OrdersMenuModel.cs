/*
 * Keeps the ordered list of items a menu owns. Add throws GameException for an item already
 * present. Items gives a read-only view. Destroying the menu destroys each item, clears the list
 * and then runs the base teardown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

/// <summary>
/// Orders menu
/// </summary>
public class OrdersMenuModel : Destroyable, IOrdersMenuModel
{
    private List<IOrdersMenuModelItem> itemsList = new List<IOrdersMenuModelItem>();

    #region Constructors and destructors

    public OrdersMenuModel()
    {
    }
    #endregion

	#region IOrdersMenu methods

    public void Add(IOrdersMenuModelItem item)
    {
        if (itemsList.Contains(item))
        {
            throw new GameException("Item already present!");
        }

        itemsList.Add(item);
    }

    public bool Remove(IOrdersMenuModelItem item)
    {
        return itemsList.Remove(item);
    }

    public ReadOnlyCollection<IOrdersMenuModelItem> Items
    {
        // AsReadOnly wraps the live list, so later Add or Remove calls show through a view taken
        // earlier.
        get { return itemsList.AsReadOnly(); }
	}

	#endregion
    
    #region Overrided methods

    protected override void OnDestroy()
    {
        foreach (var item in itemsList)
        {
            item.Destroy();
        }

        itemsList.Clear();

        base.OnDestroy();
    }
    #endregion
}
