using System;


/// <summary>
/// Class implementing IEnabledBinding that passes all method invocations to the binding that is contained by it as a property.
/// Can also exist on its own, not containing any binding, with no error.
/// Can switch its binding on the fly.
/// </summary>
public class ProxyEnabledBinding : ProxyBinding<IEnabledBinding>, IEnabledBinding
{
	/// <summary>
    /// Creates ProxyEnabledBinding with no binding.
	/// By default, the value of Enabled is true.
    /// </summary>
	public ProxyEnabledBinding ()
	{
    }

    /// <summary>
    /// Creates ProxyEnabledBinding with the specified binding.
    /// </summary>
	public ProxyEnabledBinding (IEnabledBinding enabledBinding) : base(enabledBinding)
	{
	}
	
	/// <summary>
	/// Invoked when Enabled has changed.
	/// </summary>
	public event EventHandler<ValueChangedEventArgs<bool>> EnabledChanged;

	/// <summary>
	/// Represents whether the object is enabled.
	/// </summary>
	public bool Enabled 
	{
		get
		{
			// With no binding, Enabled reads as true.
			if (this.BindingObject == null)
			{
				return true;
			}
			return this.BindingObject.Enabled;
		}
	}

    /// <summary>
	/// Invoked when EnabledBinding's isEnabled value changed.
    /// </summary>
	private void EnabledBinding_EnabledChanged(object sender, ValueChangedEventArgs<bool> args)
	{
		if (EnabledChanged != null)
		{
			EnabledChanged (sender, args);
		}
    }

    /// <summary>
    /// Called right before the new binding value is set into this proxy; the old binding is not erased permanently yet.
    /// </summary>
    protected override void OnSetBinding(IEnabledBinding newBinding)
    {
        IEnabledBinding oldBinding = this.BindingObject;
        if (oldBinding != null)
        {
            oldBinding.EnabledChanged -= EnabledBinding_EnabledChanged;
        }

        if (newBinding != null)
        {
            newBinding.EnabledChanged += EnabledBinding_EnabledChanged;
        }
        
        // Base runs before propagation so that Enabled comes from the new binding.
        base.OnSetBinding(newBinding);

		//Propagate initial value
		this.EnabledBinding_EnabledChanged(this, new ValueChangedEventArgs<bool>(this.Enabled));  
	}
}
