/// <summary>
/// Commom base class of all object that implements <see cref="IDestroyable"/> interface.
/// </summary>
public class Destroyable : IDestroyable, IDestroyed
{
	/// <summary>
	/// Initializes a new instance of the <see cref="Destroyable"/> class.
	/// </summary>
	public Destroyable() { }


	/// <summary>
	/// Occurs when object is destroyed. 
	/// </summary>
	public event System.EventHandler<System.EventArgs> Destroyed;


	/// <summary>
	/// Determines an object is destroyed.
	/// </summary>
	public bool IsDestroyed { get; protected set; }

	/// <summary>
	/// Determines if this object is currently going to be destroyed.
	/// </summary>
	protected bool IsDestroying { get; private set; }


	/// <summary>
	/// Destroys this object.
	/// </summary>
	public void Destroy()
	{
		// Check and stop if the object is already destroyed.
		if(this.IsDestroyed == true)
			return;

		// Detects recursive methods calls
		if(this.IsDestroying == true)
			return;

		// Set before OnDestroy, so a Destroy reached again through OnDestroy or the event handlers
		// returns early.
		this.IsDestroying = true;

		// Notifies that the object is been destroyed.
		this.OnDestroy();

		// Mark the object as a destroyed.
		this.IsDestroyed = true;

		// Raises the event that an object is destroyed.
		if(this.Destroyed != null)
			this.Destroyed(this, System.EventArgs.Empty);

		// Clearing the handlers releases subscribers. Later Destroy calls return early, so the
		// event fires at most once.
		this.Destroyed = null;

		this.IsDestroying = false;
	}

	/// <summary>
	/// Called when someone calls <see cref="Destroyable.Destroy"/>.
	/// </summary>
	protected virtual void OnDestroy()
	{ }
}
