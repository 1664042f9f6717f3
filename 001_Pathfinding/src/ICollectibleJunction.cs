/// <summary>
/// Link holding one collectible; Attach joins an object and Break severs the link.
/// </summary>
public interface ICollectibleJunction
{
    ICollectibleObject CollectibleObject { get; }
    void Break();
    void Attach(ICollectibleObject collectible);
}
