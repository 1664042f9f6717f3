using System;


/// <summary>
/// Class implementing IHoveredBinding that passes all method invocations to the binding that is contained by it as a property.
/// Can also exist on its own, not containing any binding, with no error.
/// Can switch its binding on the fly.
/// </summary>
public class ProxyHoveredBinding : ProxyBinding<IHoveredBinding>, IHoveredBinding
{
	/// <summary>
    /// Creates ProxyHoveredBinding with no binding.
	/// By default, the value of Hovered is true.
    /// </summary>
	public ProxyHoveredBinding ()
	{
    }

    /// <summary>
    /// Creates ProxyHoveredBinding with the specified binding.
    /// </summary>
	public ProxyHoveredBinding (IHoveredBinding hoveredBinding) : base(hoveredBinding)
	{
	}
	
	/// <summary>
	/// Invoked when Hovered has changed.
	/// </summary>
	public event EventHandler<ValueChangedEventArgs<bool>> HoveredChanged;

	/// <summary>
	/// Represents whether the object is hovered.
	/// Changing it will also change corresponding HoveredBinding object.
	/// </summary>
	public bool Hovered 
	{
		get
		{
			// With no binding, Hovered reads as true.
			if (this.BindingObject == null)
			{
				return true;
			}
			return this.BindingObject.Hovered;
		}

		set 
		{
			// Writes with no binding are silently dropped. With a binding, the change comes back
			// through that binding's HoveredChanged event.
			if (this.BindingObject != null)
			{
				this.BindingObject.Hovered = value;
			}
		}
	}

    /// <summary>
	/// Invoked when HoveredBinding's isHovered value changed.
    /// </summary>
	private void HoveredBinding_HoveredChanged(object sender, ValueChangedEventArgs<bool> args)
	{
		if (HoveredChanged != null)
		{
			HoveredChanged (sender, args);
		}
    }

    /// <summary>
    /// Called right before the new binding value is set into this proxy; the old binding is not erased permanently yet.
    /// </summary>
    protected override void OnSetBinding(IHoveredBinding newBinding)
    {
        IHoveredBinding oldBinding = this.BindingObject;
        if (oldBinding != null)
        {
            oldBinding.HoveredChanged -= HoveredBinding_HoveredChanged;
        }

        if (newBinding != null)
        {
            newBinding.HoveredChanged += HoveredBinding_HoveredChanged;
        }
        
        // Base runs before propagation so that Hovered comes from the new binding.
        base.OnSetBinding(newBinding);

		//Propagate initial value
		this.HoveredBinding_HoveredChanged(this, new ValueChangedEventArgs<bool>(this.Hovered));  
	}
}
