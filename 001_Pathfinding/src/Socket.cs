public class Socket<T> : ISocket<T> where T : class
{
	private T _object;

	public Socket(System.Action<Socket<T>> socketing, System.Action<Socket<T>> desocketing)
	{
		this.Socketing = socketing;
		this.Desocketing = desocketing;
	}


	public event System.EventHandler<SocketObjectChangedEventArgs<T>> ObjectChanged;


	/// <summary>
	/// Gets or sets the object in the slot.
	/// </summary>
	/// <remarks>May be null if nothing is contained in the socket.</remarks>
	public T Object
	{
		get
		{
			return this._object;
		}
		set
		{
			// Reference-equality check, so setting the same object again calls no callbacks and
			// raises no event.
			if(this._object == value)
				return;

			// Desocketing runs while the old object is still in place, and Socketing runs once the
			// new one is stored, so each callback sees its own object.
			if(this._object != null && this.Desocketing != null)
				Desocketing(this);

			var previousObject = this._object;
			this._object = value;

			if(this._object != null && this.Socketing != null)
				Socketing(this);

			if(this.ObjectChanged != null)
				this.ObjectChanged(this, new SocketObjectChangedEventArgs<T>(value, previousObject));
		}
	}


	private System.Action<Socket<T>> Socketing { get; set; }

	private System.Action<Socket<T>> Desocketing { get; set; }
}
