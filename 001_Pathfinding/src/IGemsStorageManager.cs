/// <summary>
/// Gem store with an observable current amount that can be added to and subtracted from.
/// </summary>
public interface IGemsStorageManager
{
    IValueObject<int> CurrentAmmount { get; }
    void Add(int ammount);
    void Sub(int ammount);
}
