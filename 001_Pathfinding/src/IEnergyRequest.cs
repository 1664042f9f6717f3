/// <summary>
/// Energy consumer taking an int amount, and a request pairing an amount with its consumer.
/// </summary>
public interface IEnergyConsumer
{
    void ConsumeEnergy(int amount);
}
public interface IEnergyRequest
{
    int Amount { get; }
    IEnergyConsumer EnergyConsumer { get; }
}
