using System;


/// <summary>
/// Class implementing IElectricityPresenceBinding that passes all method invocations to the binding that is contained by it as a property.
/// Can also exist on its own, not containing any binding, with no error.
/// Can switch its binding on the fly.
/// </summary>
public class ProxyElectricityPresenceBinding : ProxyBinding<IElectricityPresenceBinding>, IElectricityPresenceBinding
{
	/// <summary>
    /// Creates ProxyElectricityPresenceBinding with no binding.
	/// By default, the value of IsPresent is true.
    /// </summary>
	public ProxyElectricityPresenceBinding ()
	{
    }

    /// <summary>
    /// Creates ProxyElectricityPresenceBinding with the specified binding.
    /// </summary>
	public ProxyElectricityPresenceBinding (IElectricityPresenceBinding electricityPresenceBinding) : base(electricityPresenceBinding)
	{
	}

	/// <summary>
	/// Invoked when the presence of electricity has changed.
	/// </summary>
	public event EventHandler<ValueChangedEventArgs<bool>> IsPresentChanged;

	/// <summary>
	/// Represents whether the electricity is present.
	/// </summary>
	public bool IsPresent 
	{
		get
		{
			// With no binding, electricity counts as present, so bound objects are not blocked.
			if (this.BindingObject == null)
			{
				return true;
			}
			return this.BindingObject.IsPresent;
		}
	}

    /// <summary>
	/// Invoked when ElectricityPresenceBinding's isPresent value changed.
    /// </summary>
	private void ElectricityPresenceBinding_IsPresentChanged(object sender, ValueChangedEventArgs<bool> args)
	{
		if (IsPresentChanged != null)
		{
			IsPresentChanged (sender, args);
		}
    }

    /// <summary>
    /// Called right before the new binding value is set into this proxy; the old binding is not erased permanently yet.
    /// </summary>
    protected override void OnSetBinding(IElectricityPresenceBinding newBinding)
    {
        IElectricityPresenceBinding oldBinding = this.BindingObject;
        if (oldBinding != null)
        {
            oldBinding.IsPresentChanged -= ElectricityPresenceBinding_IsPresentChanged;
        }

        if (newBinding != null)
        {
            newBinding.IsPresentChanged += ElectricityPresenceBinding_IsPresentChanged;
        }
        
        // Base runs before propagation so that IsPresent reflects the new binding.
        base.OnSetBinding(newBinding);

		//Propagate initial value
		this.ElectricityPresenceBinding_IsPresentChanged(this, new ValueChangedEventArgs<bool>(this.IsPresent));  
	}
}
