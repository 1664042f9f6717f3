/*
 * A smell whose strength and per-frame update come from callbacks and whose lifetime follows
 * another IDestroyable. IsDestroyed reads that controller live, and the controller's Destroyed
 * event is re-raised with this smell as sender.
 */
using System;

public class SmellDelegated : ISmell
{
	public delegate float OnGetValueFunc();

	public delegate void OnUpdateFunc(float dTime);

	/// <summary>
	/// Without an update callback, Update does nothing.
	/// </summary>
	public SmellDelegated(IDestroyable lifetimeController, OnGetValueFunc onGetValue) : this(lifetimeController, onGetValue, null)
	{
	}

	public SmellDelegated(IDestroyable lifetimeController, OnGetValueFunc onGetValue, OnUpdateFunc onUpdate)
	{
		if (lifetimeController == null)
		{
			throw new ArgumentNullException("lifetimeController");
		}

		LifetimeController = lifetimeController;
		LifetimeController.Destroyed += LifetimeControllerDestroyed;

		// onGetValue is required because Value calls it unconditionally.
		if (onGetValue == null)
		{
			throw new ArgumentNullException("onGetValue");
		}

		this.onGetValue = onGetValue;
		this.onUpdate = onUpdate;
	}

	public event EventHandler<EventArgs> Destroyed;
	
	#region ISmell implementation
	public float Value
	{
		get
		{
			return onGetValue();
		}
	}

	public void Update(float dTime)
	{
		if (onUpdate != null)
		{
			onUpdate(dTime);
		}
	}

	public bool IsDestroyed
	{
		get
		{
			return LifetimeController.IsDestroyed;
		}
	}
	#endregion

	private IDestroyable LifetimeController { get; set; }

	private void LifetimeControllerDestroyed(object sender, EventArgs args)
	{
		if (Destroyed != null)
		{
			Destroyed(this, EventArgs.Empty);
		}
	}

	OnGetValueFunc onGetValue;

	OnUpdateFunc onUpdate;
}
