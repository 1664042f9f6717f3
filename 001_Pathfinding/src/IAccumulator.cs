/// <summary>
/// Structure exposing its current and maximum energy, with accumulation switchable on and off.
/// </summary>
public interface IAccumulator : IStructure, IDestroyable, IDestroyed
{
    bool EnergyAccumulationEnabled { get; set; }
    float CurrentEnergy { get; }
    float MaxEnergy { get; }
}
