using System;


/// <summary>
/// Class implementing IOnOffBinding that passes all method invocations to the binding that is contained by it as a property.
/// Can also exist on its own, not containing any binding, with no error.
/// Can switch its binding on the fly.
/// </summary>
public class ProxyOnOffBinding : ProxyBinding<IOnOffBinding>, IOnOffBinding
{
    /// <summary>
    /// Creates ProxyOnOffBinding with no binding.
    /// By default, the value of IsOn is false.
    /// </summary>
    public ProxyOnOffBinding()
    {
    }

    /// <summary>
    /// Creates ProxyOnOffBinding with the specified binding.
    /// </summary>
    public ProxyOnOffBinding(IOnOffBinding onOffBinding) : base(onOffBinding)
    {
    }
    
    /// <summary>
    /// Invoked when IsOn has changed.
    /// </summary>
    public event EventHandler<ValueChangedEventArgs<bool>> IsOnChanged;

    /// <summary>
    /// Represents whether the object is on.
    /// </summary>
    public bool IsOn
    {
        get
        {
            // With no binding, IsOn reads as false, unlike the true defaults of the other boolean
            // proxies.
            if (this.BindingObject == null)
            {
                return false;
            }
            return this.BindingObject.IsOn;
        }
    }

    /// <summary>
    /// Invoked when OnOffbinding's IsOn value changed.
    /// </summary>
    private void OnOffBinding_IsOnChanged(object sender, ValueChangedEventArgs<bool> args)
    {
        if (IsOnChanged != null)
        {
            IsOnChanged(sender, args);
        }
    }

    /// <summary>
    /// Called right before the new binding value is set into this proxy; the old binding is not erased permanently yet.
    /// </summary>
    protected override void OnSetBinding(IOnOffBinding newBinding)
    {
        IOnOffBinding oldBinding = this.BindingObject;
        if (oldBinding != null)
        {
            oldBinding.IsOnChanged -= OnOffBinding_IsOnChanged;
        }

        if (newBinding != null)
        {
            newBinding.IsOnChanged += OnOffBinding_IsOnChanged;
        }
        
        // Base runs before propagation so that IsOn comes from the new binding.
        base.OnSetBinding(newBinding);

        //Propagate initial value
        this.OnOffBinding_IsOnChanged(this, new ValueChangedEventArgs<bool>(this.IsOn));  
    }
}
