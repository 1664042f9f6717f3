/*
 * Structure that takes in collectibles: it offers a throwing point, accepts a collectible, lists
 * the types it collects, tells whether it can receive more, and raises events on collection and
 * when IsWorking changes.
 */
using System;
public interface ICollectibleObjectsCollector : IStructure, IDestroyable, IDestroyed
{
    event EventHandler<ValueChangedEventArgs<bool>> IsWorkingChanged;
    event EventHandler<CollectibleCollectedEventArgs> CollectibleCollected;
    IVector3 GetThrowingPoint();
    void CollectCollectible(ICollectibleObject collectibleObject);
    bool IsWorking { get; set; }
    bool CanReceiveCollectibles();
    CollectibleType[] GetCollectibleTypes();
}
