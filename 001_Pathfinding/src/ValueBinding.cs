/// <summary>
/// Stores a value of T and notifies only when Equals reports a change.
/// </summary>
public class ValueBinding<T> : IValueBinding<T>
{
	private T val;
	
	public ValueBinding()
	{
		// NO OP
	}

	#region IValueBinding
	public event System.EventHandler<ValueChangedEventArgs<T>> ValueChanged;

	public T Value
	{
		get
		{
			return val;
		}
		set
		{
			// Calls Equals on the incoming value, so assigning null when T is a reference type
			// throws here.
			if(value.Equals(val))
			{
				return;
			}

			val = value;
			if(ValueChanged != null)
			{
				ValueChanged(this, new ValueChangedEventArgs<T>(val));
			}
		}
	}
	#endregion
}
