using System;


/// <summary>
/// An implementation of IHoveredBinding interface.
/// Can be bound to an object which can be either hovered or non-hovered.
/// </summary>
public class HoveredBinding : IHoveredBinding
{
	/// <summary>
	/// Invoked when Hovered has changed.
	/// </summary>
	public event EventHandler<ValueChangedEventArgs<bool>> HoveredChanged;
	
	/// <summary>
	/// Represents whether the object is hovered.
	/// </summary>
	public bool Hovered 
	{
		get
		{
			return hovered;
		}

		set 
		{
			// Setting the same value raises no event. The initial value is false.
			if (value == hovered) {
				return;
			}
			
			hovered = value;
			
			if (HoveredChanged != null) 
			{
				HoveredChanged (this, new ValueChangedEventArgs<bool> (hovered));
			}
		}
	}
	private bool hovered;
}
