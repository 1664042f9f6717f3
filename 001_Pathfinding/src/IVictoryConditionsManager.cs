/// <summary>
/// Exposes the current victory objective as an observable value.
/// </summary>
public interface IVictoryConditionsManager
{
    IValueObject<IObjective> VictoryCondition { get; }
}
