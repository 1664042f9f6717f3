/*
 * Applies a list of state blenders one after another to every animation state passing the
 * condition, or to all states when the condition is null. A step is finished only when it reports
 * done for every matching state; the next step then starts in the same call, so several steps can
 * finish within one update.
 */
using System;

using UnityEngine;

public class SequencedASBAnimationControllerBlender : IAnimationControllerBlender
{
    public SequencedASBAnimationControllerBlender(Func<AnimationState, bool> condition, params IAnimationStateBlender[] args)
    {
        Condition = condition;
        AnimationStateBlenders = args;

        if (args == null)
            throw new System.ArgumentNullException("args");
    }

    private IAnimationStateBlender[] AnimationStateBlenders
    {
        get;
        set;
    }

    public bool IsDone
    {
        get;
        protected set;
    }

    private Func<AnimationState, bool> Condition
    {
        get;
        set;
    }

    /// <summary>
    /// Never reset, so once every step is finished the blender stays done.
    /// </summary>
    private int currentStateBlenderIndex = 0;

    public void Update(AnimationsController animationsController, float dTime)
    {
        var anims = animationsController.AnimationStates;

        while (currentStateBlenderIndex < AnimationStateBlenders.Length)
        {
            var stateBlender = AnimationStateBlenders[currentStateBlenderIndex];

            //for each AnimationStateExtended in anims:
            var allDone = true;

            for(int i=0; i<anims.Length; i++)
            {
                var anim = anims[i];

                if (Condition != null && !Condition.Invoke(anim.AnimationState))
                    continue;

                // With no matching states allDone stays true and the step counts as finished at
                // once.
                allDone &= stateBlender.Update(anim, dTime);
            }

            if (!allDone)
            {
                IsDone = false;

                return;
            }

            currentStateBlenderIndex++;
        }

        IsDone = true;
    }
}
