/// <summary>
/// Cost that also acts as a condition, expressed as an amount of PSI.
/// </summary>
public interface IPSICost : ICondition, ICost
{
    int PSIAmmountCost { get; }
}
