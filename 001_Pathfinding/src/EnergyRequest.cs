/// <summary>
/// A plain IEnergyRequest: a settable requested Amount plus the consumer fixed at construction.
/// </summary>
public class EnergyRequest : IEnergyRequest
{
	public EnergyRequest(IEnergyConsumer energyConsumer)
	{
		EnergyConsumer = energyConsumer;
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
}
