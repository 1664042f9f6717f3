/*
 * One destroyable orders menu entry, identified by GUI model name and model.
 */
using UnityEngine;

public interface IOrdersMenuModelItem : IDestroyable, IDestroyed
{
    string GUIModelName { get; }
    GUIModel GUIModel { get; }
}
