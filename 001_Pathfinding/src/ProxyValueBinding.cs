/// <summary>
/// Generic proxy for a value binding of T. While unbound it returns default(T), for example 0 for
/// int or null for a reference type, and it relays ValueChanged from the bound binding.
/// </summary>
public class ProxyValueBinding<T> : ProxyBinding<IValueBinding<T>>, IValueBinding<T>
{
	public ProxyValueBinding()
		: base()
	{
		// NO OP
	}
	public ProxyValueBinding(IValueBinding<T> valueBinding)
		: base(valueBinding)
	{
		// NO OP
	}

	#region IValueBinding
	public event System.EventHandler<ValueChangedEventArgs<T>> ValueChanged;

	public T Value
	{
		get
		{
			if(BindingObject == null)
			{
				return default(T);
			}
			return BindingObject.Value;
		}
	}

	private void ValueBinding_ValueChanged(object sender, ValueChangedEventArgs<T> args)
	{
		if(ValueChanged != null)
		{
			ValueChanged(sender, args);
		}
	}
	#endregion

	#region ProxyBinding
	protected override void OnSetBinding(IValueBinding<T> newBinding)
	{
		// Read first, since base.OnSetBinding replaces it and the old handler must be detached.
		var bindingObject = BindingObject;
		if(bindingObject != null)
		{
			bindingObject.ValueChanged -= ValueBinding_ValueChanged;
		}
		if(newBinding != null)
		{
			newBinding.ValueChanged += ValueBinding_ValueChanged;
		}

		base.OnSetBinding(newBinding);

		// Announces the value now visible through the proxy after each swap.
		ValueBinding_ValueChanged(this, new ValueChangedEventArgs<T>(Value));
	}
	#endregion
}
