/// <summary>
/// Defines state by their signals.
/// </summary>
public class Semaphore
{
	/// <summary>
	/// Public and writable, so setting it directly skips IsFreeChanged.
	/// </summary>
	public bool isFree = true;


	/// <summary>
	/// Occurs when the observable property <see cref="Semaphore.IsFree" /> has been changed.
	/// </summary>
	public event System.EventHandler<ValueChangedEventArgs<bool>> IsFreeChanged;


	/// <summary>
	/// Gets the current value of this semaphore.
	/// </summary>
	public int Value { get; protected set; }

	/// <summary>
	/// Gets a value indicating whether this <see cref="Semaphore" /> is free.
	/// </summary>
	public bool IsFree
	{
		get
		{
			return isFree;
		}
		protected set
		{
			// Stops and not raising an event when a given value is
			// exactly the same as the stored one.
			if(this.isFree == value)
				return;

			this.isFree = value;

			if(this.IsFreeChanged != null)
				this.IsFreeChanged(this, new ValueChangedEventArgs<bool>(this.isFree));
		}
	}


	public Semaphore() { }


	/// <summary>
	/// Gets a new <see cref="SemaphoreAccess"/> object.
	/// </summary>
	/// <returns>A new <see cref="SemaphoreAccess"/> object for this semaphore.</returns>
	public SemaphoreAccess GetSemaphoreAccess()
	{
		return new SemaphoreAccess(this);
	}

	/// <summary>
	/// Signals the semaphore.
	/// </summary>
	/// <param name="count">The signals count to add.</param>
	public void Signals(int count)
	{
		// The semaphore counts as free only when Value is zero or below. Example: two Signals(1)
		// calls and one Release(1) leave Value at 1, so it is still busy.
		Value += count;
		this.IsFree = Value <= 0;
	}

	/// <summary>
	/// Releases the specified semaphore.
	/// </summary>
	/// <param name="count">The signals count to remove.</param>
	public void Release(int count)
	{
		// Value can go negative when there are more releases than signals, and the semaphore still
		// reads as free.
		Value -= count;
		this.IsFree = Value <= 0;
	}
}
