/*
 * Plays one animation state from its start at full weight, pauses it at the end, fades it out and
 * rewinds it, while every other state on its layer is paused, faded out and rewound. Both
 * sequences run side by side and IsDone turns true once both have finished.
 */
using UnityEngine;

public class PlayAndFadeOutAnimationControllerBlender : IAnimationControllerBlender
{
    public PlayAndFadeOutAnimationControllerBlender(AnimationState targetAnim, float fadeOutTargetSpeed, float fadeOutRestSpeed)
    {
        // Each step applies to the states matching the condition, and the next step starts only
        // once every matching state reports the current one done.
        var targetStateBlender = new SequencedASBAnimationControllerBlender(
                (animState) => animState == targetAnim,
                new SetWeight(1f),
                new RestoreSpeedASB(),
                new SetTimeASB(0f),
                new WaitTillEndASB(),
                new PauseASB(),
                new FadeOutASB(fadeOutTargetSpeed),
                new SetTimeASB(0f)
                );

        var restStateBlender = new SequencedASBAnimationControllerBlender(
                (animState) => animState != targetAnim && animState.layer == targetAnim.layer,
                new PauseASB(),
                new FadeOutASB(fadeOutRestSpeed),
                new SetTimeASB(0f)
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
