/// <summary>
/// Cutscene step run against a controller, with CleanUp for afterwards.
/// </summary>
public interface ICutsceneAction
{
    void DoAction(ICutsceneController controller);
    void CleanUp();
}
