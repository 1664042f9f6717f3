/// <summary>
/// Collectible gem with an integer value that can explode.
/// </summary>
public interface IGem : ICollectibleObject, IDestroyable, IDestroyed
{
    int Value { get; }
    void Explode();
}
