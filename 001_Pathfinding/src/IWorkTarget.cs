/// <summary>
/// Accumulates seconds of work and returns a flag from each addition.
/// </summary>
public interface IWorkTarget
{
    bool AddWorkSeconds(float seconds);
}
