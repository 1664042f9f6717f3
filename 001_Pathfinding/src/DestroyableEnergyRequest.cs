/*
 * An energy request tied to an IDestroyed: when that object's Destroyed event fires, the request
 * removes itself from the global EnergyRequestsManager. It does not add itself; the creator
 * registers it.
 */
using System;

public class DestroyableEnergyRequest : IEnergyRequest
{
	public DestroyableEnergyRequest(IDestroyed lifetimeController, IEnergyConsumer energyConsumer)
	{
		EnergyConsumer = energyConsumer;

		if (lifetimeController == null)
		{
			throw new ArgumentNullException("lifetimeController");
		}

		LifetimeController = lifetimeController;
		LifetimeController.Destroyed += LifetimeController_Destroyed;
	}

	#region IEnergyRequest implementation
	public int Amount
	{
		get;
		set;
	}

	public IEnergyConsumer EnergyConsumer
	{
		get;
		protected set;
	}
	#endregion

	private IDestroyed LifetimeController
	{
		get;
		set;
	}

	private void LifetimeController_Destroyed(object sender, EventArgs args)
	{
		// Unsubscribing first means the removal runs only once per request.
		LifetimeController.Destroyed -= LifetimeController_Destroyed;
		GameRoot.Instance.ResourcesManager.EnergyRequestsManager.RemoveRequest(this);
	}
}
