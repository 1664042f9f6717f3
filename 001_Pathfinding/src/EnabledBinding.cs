using System;


/// <summary>
/// An implementation of IEnabledBinding interface.
/// Can be bound to an object which can be either enabled or disabled.
/// </summary>
public class EnabledBinding : IEnabledBinding
{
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
			return enabled;
		}

		set 
		{
			// Setting the same value raises no event. The initial value is false.
			if (value == enabled) {
				return;
			}
			
			enabled = value;
			
			if (EnabledChanged != null) 
			{
				EnabledChanged (this, new ValueChangedEventArgs<bool> (enabled));
			}
		}
	}
	private bool enabled;
}
