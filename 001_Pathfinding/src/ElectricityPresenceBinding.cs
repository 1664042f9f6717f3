using System;


/// <summary>
/// An implementation of IElectricityPresenceBinding interface.
/// Can be bound to an object whose state cannot be changed when the electricity is not present.
/// </summary>
public class ElectricityPresenceBinding : IElectricityPresenceBinding
{
	/// <summary>
	/// Invoked when IsPresent value changed.
	/// </summary>
	public event EventHandler<ValueChangedEventArgs<bool>> IsPresentChanged;
	
	/// <summary>
	/// Represents whether the electricity is present.
	/// </summary>
	public bool IsPresent 
	{
		// Starts false because the field takes its default, unlike the proxy, which reports true
		// when it has no binding.
		get
		{
			return isPresent;
		}

		set 
		{
			// Setting the same value raises no event.
			if (value == isPresent) {
				return;
			}
			
			isPresent = value;
			
			if (IsPresentChanged != null) 
			{
				IsPresentChanged (this, new ValueChangedEventArgs<bool> (isPresent));
			}
		}
	}
	private bool isPresent;
}
