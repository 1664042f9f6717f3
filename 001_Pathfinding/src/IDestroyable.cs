/// <summary>
/// Adds a Destroy call to the destroyed flag and event it inherits.
/// </summary>
public interface IDestroyable : IDestroyed
{
    void Destroy();
}
