/*
 * Runs several animation blenders side by side, reporting done only when every child is done after
 * the same update.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultipleAnimationControllerBlender : IAnimationControllerBlender
{
    public MultipleAnimationControllerBlender(params IAnimationControllerBlender[] args)
    {
        AnimationControllerBlenders = new List<IAnimationControllerBlender>();
        AnimationControllerBlenders.AddRange(args);
    }

    public List<IAnimationControllerBlender> AnimationControllerBlenders
    {
        get;
        protected set;
    }

    public bool IsDone
    {
        get;
        protected set;
    }

    public void Update(AnimationsController animationsController, float dTime)
    {
        var isDoneGlobal = true;

        foreach (var child in AnimationControllerBlenders)
        {
            child.Update(animationsController, dTime);
            // The &= does not short-circuit, so children that already finished are still updated;
            // with no children IsDone becomes true.
            isDoneGlobal &= child.IsDone;
        }

        IsDone = isDoneGlobal;
    }
}
