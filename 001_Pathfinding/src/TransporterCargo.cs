/*
 * Holds a transporter's cargo capacity together with the character types used as storage
 * indicators.
 */
using System;
using UnityEngine;

public class TransporterCargo : ITransporterCargo
{
    /// <summary>
    /// Rejects a negative capacity and a null indicator array; zero capacity and an empty array are
    /// accepted.
    /// </summary>
    public TransporterCargo(int cargoSpace, CharacterType[] storageSpaceCharacterIndicators)
    {
        if (cargoSpace < 0)
        {
            throw new ArgumentOutOfRangeException("cargoSpace must be greater or equal 0");
        }

        if (storageSpaceCharacterIndicators == null)
        {
            throw new ArgumentNullException("storageSpaceCharacterIndicators");
        }

        CargoSpace = cargoSpace;
        StorageSpaceCharacterIndicators = storageSpaceCharacterIndicators;
    }

    public int CargoSpace { get; set; }

    public CharacterType[] StorageSpaceCharacterIndicators { get; set; }
}
