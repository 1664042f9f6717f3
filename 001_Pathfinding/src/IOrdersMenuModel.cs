/*
 * Destroyable orders menu that holds a read-only list of its items.
 */
using UnityEngine;
using System.Collections.ObjectModel;

public interface IOrdersMenuModel : IDestroyable, IDestroyed
{
	ReadOnlyCollection<IOrdersMenuModelItem> Items { get; }
}
