/// <summary>
/// Adapts a delegate to IEnergyConsumer: ConsumeEnergy passes the amount straight to the delegate
/// supplied at construction.
/// </summary>
public class EnergyConsumer : IEnergyConsumer
{
	public delegate void ConsumeEnergyDelegate(int amount);

	public EnergyConsumer(ConsumeEnergyDelegate consumeEnergyDelegate)
	{
		this.consumeEnergyDelegate = consumeEnergyDelegate;
	}

	#region IEnergyConsumer implementation
	public void ConsumeEnergy (int amount)
	{
		consumeEnergyDelegate(amount);
	}
	#endregion

	private ConsumeEnergyDelegate consumeEnergyDelegate;
}
