/// <summary>
/// Represents the event args for <see cref="ISocket{T}.ObjectChanged"/> event.
/// </summary>
/// <typeparam name="T"></typeparam>
public class SocketObjectChangedEventArgs<T> : System.EventArgs
{
	/// <summary>
	/// Initializes a new instance of the <see cref="SocketObjectChangedEventArgs{T}"/> class.
	/// </summary>
	/// <param name="newObject">The new object.</param>
	/// <param name="previousObject">The previous object.</param>
	public SocketObjectChangedEventArgs(T newObject, T previousObject)
	{
		// On a removal NewObject is null, and on a first insert PreviousObject is null.
		this.NewObject = newObject;
		this.PreviousObject = previousObject;
	}


	/// <summary>
	/// Gets the new object.
	/// </summary>
	public T NewObject { get; protected set; }

	/// <summary>
	/// Gets the previous object.
	/// </summary>
	public T PreviousObject { get; protected set; }
}
