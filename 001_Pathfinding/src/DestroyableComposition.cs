/// <summary>
/// Represents a composition of <see cref="IDestroyable"/> objects. If any of the members is
/// destroyed, the entire composition is destroyed.
/// </summary>
public class DestroyableComposition : Destroyable
{
	/// <summary>
	/// Initializes a new instance of the <see cref="DestroyableComposition"/> class.
	/// </summary>
	public DestroyableComposition()
	{
		// Members are not owned exclusively. Destroying the composition destroys every member,
		// even one shared with other code.
		this.Destroyables = new System.Collections.Generic.List<IDestroyable>();
	}


	private System.Collections.Generic.List<IDestroyable> Destroyables { get; set; }


	/// <summary>
	/// Called when someone calls <see cref="Destroyable.Destroy"/>.
	/// </summary>
	protected override void OnDestroy()
	{
		// Each member destroyed here raises Destroyed back into MemberDestroyed, and IsDestroying
		// stops that from re-entering Destroy.
		foreach(IDestroyable destroyable in this.Destroyables)
		{
			destroyable.Destroy();
		}

		this.Destroyables.Clear();
	}


	/// <summary>
	/// Adds the specified <see cref="IDestroyable"/> object.
	/// </summary>
	/// <param name="destroyable">The destroyable object to add to the composition.</param>
	public void Add(IDestroyable destroyable)
	{
		// Adding the same member twice stores it twice and subscribes twice. Remove undoes only
		// one of each.
		this.Destroyables.Add(destroyable);
		destroyable.Destroyed += this.MemberDestroyed;
	}

	/// <summary>
	/// Removes the specified <see cref="IDestroyable"/> object.
	/// </summary>
	/// <param name="destroyable">The destroyable object to remove from the composition.</param>
	/// <returns>true, if the item was in the composition; otherwise false.</returns>
	public bool Remove(IDestroyable destroyable)
	{
		destroyable.Destroyed -= this.MemberDestroyed;
		return this.Destroyables.Remove(destroyable);
	}

	/// <summary>
	/// Any member destroyed from outside tears down the whole composition and all its other
	/// members.
	/// </summary>
	private void MemberDestroyed(object sender, System.EventArgs args)
	{
		if(this.IsDestroying == true)
			return;

		this.Destroy();
	}
}
