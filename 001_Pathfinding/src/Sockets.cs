/// <summary>
/// Represent a utility class for quickly creating some typical socket behaviours.
/// </summary>
public static class Sockets
{
	/// <summary>
	/// The socket and its unsocketer refer to each other. The socket is assigned before it can hold
	/// an object, so the callbacks can reach it.
	/// </summary>
	public static ISocket<T> GetSocket<T>() where T : class, IDestroyed
	{
		var unsocketer = new UnsocketingOnDestroy<T>();
		return unsocketer.Socket = new Socket<T>(unsocketer.OnSocketing, unsocketer.OnDesocketing);
	}
}
