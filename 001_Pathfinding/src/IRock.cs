/*
 * Collectible rock with a value that can be made to explode.
 */
using UnityEngine;

public interface IRock : ICollectibleObject 
{
    int Value { get; }
    void Explode();
}
