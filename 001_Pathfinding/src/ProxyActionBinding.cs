using System;


/// <summary>
/// Class implementing IActionBinding that passes all method invocations to the binding that is contained by it as a property.
/// Can also exist on its own, not containing any binding, with no error.
/// Can switch its binding on the fly, thus is useful to combine with BindableActivity.
/// </summary>
public class ProxyActionBinding : ProxyBinding<IActionBinding>, IActionBinding
{
    /// <summary>
    /// Creates ProxyActionBinding with no binding.
    /// </summary>
    public ProxyActionBinding()
    {
    }

    /// <summary>
    /// Creates ProxyActionBinding with the specified binding.
    /// </summary>
    public ProxyActionBinding(IActionBinding actionBinding) : base(actionBinding)
    {
    }
    
    /// <summary>
    /// Invoked when the action has been taken.
    /// </summary>
    public event EventHandler<ActionBindingEventArgs> ActionTaken;
    
    /// <summary>
    /// Attempts to take the action.
    /// </summary>
    /// <returns>True if successful, false otherwise.</returns>
    public bool DoAction()
    {
        // With no binding the action fails and no event is raised.
        if (this.BindingObject != null)
        {
            return this.BindingObject.DoAction();
        }
        return false;
    }

    /// <summary>
    /// Invoked when the binding's action has been taken.
    /// </summary>
    private void ActionBinding_ActionTaken(object sender, ActionBindingEventArgs args)
    {
        // The original sender is forwarded as is, so handlers see the inner binding, not this
        // proxy.
        if (ActionTaken != null)
        {
            ActionTaken(sender, args);
        }
    }

    /// <summary>
    /// Called right before the new binding value is set into this proxy; the old binding is not erased permanently yet.
    /// </summary>
    protected override void OnSetBinding(IActionBinding newBinding)
    {
        // Unhooking the old binding first means only the current binding's events reach this
        // proxy's subscribers. Base runs last, so BindingObject still refers to the old binding
        // here.
        IActionBinding oldBinding = this.BindingObject;
        if (oldBinding != null)
        {
            oldBinding.ActionTaken -= ActionBinding_ActionTaken;
        }

        if (newBinding != null)
        {
            newBinding.ActionTaken += ActionBinding_ActionTaken;
        }
        
        base.OnSetBinding(newBinding);
    }
}
