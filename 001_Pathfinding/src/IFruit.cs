/// <summary>
/// Collectible fruit with an integer value that can explode.
/// </summary>
public interface IFruit : ICollectibleObject, IDestroyable, IDestroyed
{
    void Explode();
    int Value { get; }
}
