/// <summary>
/// Blender stepped with an animations controller and frame time, exposing IsDone to report
/// completion.
/// </summary>
public interface IAnimationControllerBlender
{
    bool IsDone { get; }
    void Update(AnimationsController animationsController, float dTime);
}
