/*
 * Wires a menu button's GUI model to a plain Action: when the model's IActionBinding raises
 * ActionTaken, the stored Action runs if set. Overloads taking an enabled value copy its current
 * value into the model's EnabledBinding and keep it updated on each change. Overloads without a
 * model use a new SimpleActionGUIModel. OnDestroy detaches both handlers.
 */
using System;
/// <summary>
/// Simple button orders menu item
/// </summary>
public class SimpleButtonOrdersMenuItem : OrdersMenuModelItem
{

    #region Constructors and destructors

    public SimpleButtonOrdersMenuItem(System.Enum guiModelName, Action action, GUIModel model) : base(guiModelName, model)
    {
        Action = action;
        // If the model has no action binding, nothing is subscribed, and Action is never invoked
        // by this item.
        ActionBinding = GUIModel.GetBinding<IActionBinding>();

        if (ActionBinding != null)
        {
            ActionBinding.ActionTaken += ActionBinding_ActionTaken;
        }
    }

    public SimpleButtonOrdersMenuItem(System.Enum guiModelName, Action action, GUIModel model, IValueObject<bool> enabled) : this(guiModelName, action, model)
    {
        if (enabled == null)
        {
            throw new System.ArgumentNullException("enabled");
        }

        Enabled = enabled;
        Enabled.ValueChanged += Enabled_ValueChanged;

        // Here the model must hold an EnabledBinding, since its value is written right away.
        EnabledBinding = GUIModel.GetBinding<EnabledBinding>();
        EnabledBinding.Enabled = Enabled.Value;
    }

    public SimpleButtonOrdersMenuItem(System.Enum guiModelName, Action action) : this(guiModelName, action, new SimpleActionGUIModel())
    {
    }


    public SimpleButtonOrdersMenuItem(System.Enum guiModelName, Action action, IValueObject<bool> enabled) : this(guiModelName, action, new SimpleActionGUIModel(), enabled)
    {
    }
    #endregion

    #region Private properties

    protected Action Action { get; set; }

    protected IActionBinding ActionBinding { get; set; }

    protected EnabledBinding EnabledBinding { get; set; }

    protected IValueObject<bool> Enabled { get; set; }
    #endregion

    #region Event handlers

    private void Enabled_ValueChanged(object sender, ValueChangedEventArgs<bool> args)
    {
        if (EnabledBinding != null)
        {
            // Only the value carried by the event is used; Enabled is not re-read.
            EnabledBinding.Enabled = args.Value;
        }
    }
    private void ActionBinding_ActionTaken(object sender, ActionBindingEventArgs args)
    {
        // Action may be null at construction and set later, as AutoPayButtonOrdersMenuItem does.
        if (Action != null)
        {
            Action();
        }
    }
    #endregion

    #region Protected methods

    protected override void OnDestroy()
    {
        if (ActionBinding != null)
        {
            ActionBinding.ActionTaken -= ActionBinding_ActionTaken;
            ActionBinding = null;
        }

        if (Enabled != null)
        {
            Enabled.ValueChanged -= Enabled_ValueChanged;
        }

        base.OnDestroy();
    }
    #endregion
}
