/// <summary>
/// PSI pool with observable current and maximum amounts, add and subtract operations, and an
/// electricity shortage flag.
/// </summary>
public interface IPSIManager
{
    IValueObject<int> MaxAmmount { get; }
    IValueObject<int> CurrentAmmount { get; }

    bool IsFull { get; }

    void Add(int ammount);
    void Sub(int ammount);

    bool IsMissingElectricity { get; set; }
}
