/// <summary>
/// Blender stepped per frame on one extended animation state, returning a bool from each step.
/// </summary>
public interface IAnimationStateBlender
{
    bool Update(AnimationStateExtended animationStateExtended, float dTime);
}
