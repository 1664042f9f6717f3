/// <summary>
/// Holds energy requests, reports current needs and consumes a given amount.
/// </summary>
public interface IEnergyRequestsManager
{
    void AddRequest(IEnergyRequest request);
    bool RemoveRequest(IEnergyRequest request);
    int GetCurrentEnergyNeeds();
    void ConsumeEnergy(int amount);
}
