/// <summary>
/// Unit of work stepped per frame and per fixed step, returning a result each time.
/// </summary>
public interface ITask
{
    TaskResult Update(float dTime);
    TaskResult FixedUpdate(float fixedDTime);
}
