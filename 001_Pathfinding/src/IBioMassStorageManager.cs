/// <summary>
/// Biomass store with observable current and maximum amounts, a full flag, adding, capacity
/// changes, and GetSubtracted taking a requested amount and returning an int.
/// </summary>
public interface IBioMassStorageManager
{
    IValueObject<int> CurrentAmmount { get; }
    IValueObject<int> MaxAmmount { get; }
    bool IsFull { get; }

    void Add(int ammount);
    int GetSubtracted(int requestedAmmount);
    void AddStorageSpace(int storageSpace);
    void RemoveStorageSpace(int storageSpace);
}
