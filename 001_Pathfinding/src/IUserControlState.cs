/// <summary>
/// User input mode with entry and exit hooks.
/// </summary>
public interface IUserControlState
{
    void Enter();
    void Exit();
}
