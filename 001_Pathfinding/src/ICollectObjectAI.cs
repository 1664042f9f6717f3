/*
 * Collecting ability: angle, distance and throw range, attaching a collectible through a returned
 * junction, detaching it, and an in-range check.
 */
using UnityEngine;
public interface ICollectObjectAI
{
    float CollectAngle { get; }
    float CollectDistance { get; }
    float ThrowRange { get; }
    ICollectibleJunction AttachCollectedObject(ICollectibleObject collectible);
    void DetachCollectedObject();
    bool IsCollectibleObjectInRange(ICollectibleObject collectible);
}
