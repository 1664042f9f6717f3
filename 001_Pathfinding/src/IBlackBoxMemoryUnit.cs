/// <summary>
/// Memory unit stepped with frame time, returning a bool from each update.
/// </summary>
public interface IBlackBoxMemoryUnit
{
    bool Update(float dTime);
}
