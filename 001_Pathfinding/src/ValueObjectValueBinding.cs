/// <summary>
/// Exposes an IValueObject as a read-only value binding. Value reads straight through, and the
/// object's ValueChanged events are re-raised with this binding as sender and the original
/// arguments. A null value object is rejected.
/// </summary>
public class ValueObjectValueBinding<T> : IValueBinding<T>
{
	public ValueObjectValueBinding(IValueObject<T> valueObject)
	{
		if(valueObject == null)
		{
			throw new System.ArgumentNullException("valueObject");
		}

		ValueObject = valueObject;
		ValueObject.ValueChanged += ValueObject_ValueChanged;
	}

	#region IValueBinding
	public event System.EventHandler<ValueChangedEventArgs<T>> ValueChanged;

	public IValueObject<T> ValueObject
	{
		get;
		protected set;
	}

	public T Value
	{
		get
		{
			return ValueObject.Value;
		}
	}
	
	private void ValueObject_ValueChanged(object sender, ValueChangedEventArgs<T> args)
	{
		if(ValueChanged != null)
		{
			ValueChanged(this, args);
		}
	}
	#endregion
}
