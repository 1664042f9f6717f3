/*
 * Single access point to the managers of characters, fruits, gems and rocks.
 */
using UnityEngine;

public interface IObjectManager
{
    ICharactersManager CharactersManager { get; }
    IFruitsManager FruitsManager { get; }
    IGemsManager GemsManager { get; }
    IRocksManager RocksManager { get; }
}
