/// <summary>
/// Allows an object to access to a semaphore and release it, as long as it was signaled.
/// </summary>
public class SemaphoreAccess
{
	/// <summary>
	/// Initializes a new instance of the <see cref="SemaphoreAccess"/> class.
	/// </summary>
	/// <param name="semaphore">The semaphore.</param>
	public SemaphoreAccess(Semaphore semaphore)
	{
		this.Semaphore = semaphore;
	}


	/// <summary>
	/// Gets a value indicating whether this <see cref="SemaphoreAccess" /> is signaled.
	/// </summary>
	public bool SemaphoreSignaled { get; protected set; }

	/// <summary>
	/// Gets the semaphore.
	/// </summary>
	public Semaphore Semaphore { get; protected set; }


	/// <summary>
	/// Signals the semaphore.
	/// </summary>
	public void Signal()
	{
		// Each access adds at most one signal, so repeated Signal calls do not stack.
		if(this.SemaphoreSignaled == false)
			Semaphore.Signals(1);

		this.SemaphoreSignaled = true;
	}

	/// <summary>
	/// Releases the semaphore.
	/// </summary>
	public void Release()
	{
		// Releases only its own signal, so calling this twice never drives the semaphore below
		// what this access added.
		if(this.SemaphoreSignaled == true)
			Semaphore.Release(1);

		this.SemaphoreSignaled = false;
	}
}
