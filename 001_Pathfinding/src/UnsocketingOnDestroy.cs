/// <summary>
/// Clears its socket when the socketed object is destroyed. It subscribes on socketing and
/// unsubscribes on desocketing, so Socket must be set before any destruction.
/// </summary>
public class UnsocketingOnDestroy<T> where T : class, IDestroyed
{
	public UnsocketingOnDestroy()
	{
	}


	public Socket<T> Socket { get; set; }

	public void OnSocketing(Socket<T> socket)
	{
		if(socket.Object != null)
			socket.Object.Destroyed += this.Object_Destroyed;
	}

	public void OnDesocketing(Socket<T> socket)
	{
		if(socket.Object != null)
			socket.Object.Destroyed -= this.Object_Destroyed;
	}

	private void Object_Destroyed(object sender, System.EventArgs args)
	{
		this.Socket.Object = null;
	}
}
