/// <summary>
/// Performs work on a target each time step, returning a flag, and can stop working.
/// </summary>
public interface IWorkAI
{
    bool Work(IWorkTarget workTarget, float dTime);
    void StopWorking();
}
