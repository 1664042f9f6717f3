/// <summary>
/// Collectible kinds, where the four fruits sit between _FruitsBegin (1) and _FruitsEnd (6) as
/// values 2 to 5, followed by the collectible object contract: type, rigidbody, collectible and
/// carried flags, a junction and a per-frame Update.
/// </summary>
public enum CollectibleType { _undefined, _FruitsBegin, BioFruit, RedFruit, BlackFruit, VioletFruit, _FruitsEnd, Gem, Rock }
public interface ICollectibleObject : IDestroyable, IDestroyed
{
    CollectibleType CollectibleType { get; }

    UnityEngine.Rigidbody Rigidbody { get; }
    bool IsCollectible { get; set; }
    bool IsCarried { get; }
    ICollectibleJunction CollectibleJunction { get; set; }

    void Update(float dTime);
}
