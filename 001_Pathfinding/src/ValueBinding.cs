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
			// Compares with the default equality comparer, so assigning null when T is a reference type
			// is handled here.
			if(System.Collections.Generic.EqualityComparer<T>.Default.Equals(value, val))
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
