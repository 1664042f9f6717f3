/// <summary>
/// Switchable energy store: GetEnergy returns a float for a requested amount, TryGetExactEnergy a
/// bool, plus an electricity-presence binding.
/// </summary>
public interface IEnergyStorage
{
    bool Enabled { get; set; }
    float GetEnergy(float neededAmmount);
    bool TryGetExactEnergy(float neededAmmount);

    IElectricityPresenceBinding ElectricityPresence { get; }
}
