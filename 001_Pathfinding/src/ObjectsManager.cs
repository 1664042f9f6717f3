/*
 * Creates one instance each of the characters, fruits, gems and rocks managers and exposes them;
 * each subscribes to its Messenger messages as it is constructed.
 */
using UnityEngine;

public class ObjectsManager : IObjectManager
{
    public ObjectsManager()
    {
        CharactersManager = new CharactersManager();
        FruitsManager = new FruitsManager();
        GemsManager = new GemsManager();
        RocksManager = new RocksManager();
    }

    public ICharactersManager CharactersManager { get; protected set; }

    public IFruitsManager FruitsManager { get; protected set; }

    public IGemsManager GemsManager { get; protected set; }
    
    public IRocksManager RocksManager { get; protected set; }
}
