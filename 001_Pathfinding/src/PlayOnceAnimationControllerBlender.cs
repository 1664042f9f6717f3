/*
 * Fades one animation state in from paused, restores its speed, lets it play to the end and fades
 * it out, while every other state on the same layer fades out; IsDone turns true after both
 * sequences finish.
 */
using UnityEngine;

public class PlayOnceAnimationControllerBlender : IAnimationControllerBlender
{
    public PlayOnceAnimationControllerBlender(AnimationState targetAnim, float fadeInSpeed, float fadeOutSpeed)
    {
        var targetStateBlender = new SequencedASBAnimationControllerBlender(
                (animState) => animState == targetAnim,
                new PauseASB(),
                new FadeInASB(fadeInSpeed),
                new RestoreSpeedASB(),
                new WaitTillEndASB(),
                new FadeOutASB(fadeOutSpeed)
                );

        // The other states fade out at fadeInSpeed, so they cross-fade with the target rather than
        // follow fadeOutSpeed.
        var restStateBlender = new SequencedASBAnimationControllerBlender(
                (animState) => animState != targetAnim && animState.layer == targetAnim.layer,
                new FadeOutASB(fadeInSpeed)
                );

        var multipleASCB = new MultipleAnimationControllerBlender(
                targetStateBlender,
                restStateBlender
                );

        AnimationControllerBlender = multipleASCB;

    }

    private IAnimationControllerBlender AnimationControllerBlender
    {
        get;
        set;
    }

    public bool IsDone
    {
        get;
        protected set;
    }

    public void Update(AnimationsController animationsController, float dTime)
    {
        AnimationControllerBlender.Update(animationsController, dTime);
        IsDone = AnimationControllerBlender.IsDone;
    }

}
