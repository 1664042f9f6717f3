/*
 * Cargo capacity and the character types shown in the storage indicators.
 */
using UnityEngine;

public interface ITransporterCargo
{
    int CargoSpace { get; }
    CharacterType[] StorageSpaceCharacterIndicators { get; }
}
