/*
 * Supplies the current orders menu model and announces replacements and resets through events.
 */
using UnityEngine;
using System;

public interface IOrdersMenuModelProvider : IDestroyed
{
	event EventHandler<ValueChangedEventArgs<IOrdersMenuModel>> OrdersMenuModelChanged;
    event EventHandler Reseted;
	
    void Reset();

    IOrdersMenuModel OrdersMenuModel { get; }
}
