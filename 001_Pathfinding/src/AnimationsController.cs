/*
 * Wraps Unity AnimationState objects and drives blends between them frame by frame.
 * AnimationStateExtended forwards speed, weight, time, wrap mode and the enabled flag to the
 * wrapped state, and keeps its starting speed as BaseSpeed. AnimationUtils holds stateless helpers
 * that move a weight or normalized time by a bounded step per call and report whether the target
 * was reached. AnimationsController wraps the Animation's states once and, on each Update, passes
 * itself to whichever IAnimationControllerBlender is assigned. The two composite blenders build
 * step sequences for a target state and for the other states on its layer.
 */
using UnityEngine;

public class AnimationStateExtended
{
    public AnimationStateExtended(AnimationState animationState)
    {
        if (animationState == null)
        {
            throw new System.ArgumentNullException("animationState");
        }
        AnimationState = animationState;
        // BaseSpeed is captured once here, so RestoreSpeedASB can later return to it after a
        // pause.
        BaseSpeed = animationState.speed;
    }

    public AnimationState AnimationState
    {
        get;
        set;
    }

    public float BaseSpeed
    {
        get;
        set;
    }

    public float Speed
    {
        get
        {
            return AnimationState.speed;
        }
        set
        {
            AnimationState.speed = value;
        }
    }

    public float Weight
    {
        get
        {
            return AnimationState.weight;
        }
        set
        {
            AnimationState.weight = value;
        }
    }

    public float Time
    {
        get
        {
            return AnimationState.time;
        }
        set
        {
            AnimationState.time = value;
        }
    }

    public float NormalizedTime
    {
        get
        {
            return AnimationState.normalizedTime;
        }
        set
        {
            AnimationState.normalizedTime = value;
        }
    }
    public WrapMode WrapMode
    {
        get
        {
            return AnimationState.wrapMode;
        }
        set
        {
            AnimationState.wrapMode = value;
        }
    }
    public bool Enabled
    {
        get
        {
            return AnimationState.enabled;
        }
        set
        {
            AnimationState.enabled = value;
        }
    }
}

public static class AnimationUtils
{
    /// <summary>
    /// Adds the clip under its own name when the state of that name holds a different clip object,
    /// and returns true only when a clip was added. The state is read through the indexer, so a
    /// state with that name is expected to exist; AddAnimationClipWhenDifferentOrMissing covers the
    /// missing case.
    /// </summary>
    public static bool AddAnimationClipWhenDifferent(UnityEngine.Animation animation, AnimationClip clip)
    {
        if (animation == null)
        {
            throw new System.ArgumentNullException("animation");
        }
        if (clip == null)
        {
            throw new System.ArgumentNullException("clip");
        }

        //memcheck
        if (clip != animation[clip.name].clip)
        {
            animation.AddClip(clip, clip.name);
            return true;
        }
        return false;
    }

    public static bool AddAnimationClipWhenDifferentOrMissing(this UnityEngine.Animation animation, AnimationClip clip)
    {
        if (animation == null)
        {
            throw new System.ArgumentNullException("animation");
        }
        if (clip == null)
        {
            throw new System.ArgumentNullException("clip");
        }

        //memcheck
        var currentClip = animation.GetClip(clip.name);

        // GetClip gives null when no clip is registered under the name, so only a present clip
        // goes through the identity comparison, and a missing one is added straight away.
        if (currentClip != null)
        {
            return AddAnimationClipWhenDifferent(animation, clip);
        }
        else
        {
            animation.AddClip(clip, clip.name);
            return true;
        }
    }

    /// <summary>
    /// Both blends are stored in locals before they are combined, so weight and position each
    /// advance on every call, even after one of them has missed its target.
    /// </summary>
    public static bool Blend(AnimationState animationState, float targetWeight, float wSpeed, float targetPosition, float pSpeed, float dTime)
    {
        var wTarget = BlendWeight(animationState, targetWeight, wSpeed, dTime);
        var pTaget = BlendPosition(animationState, targetPosition, pSpeed, dTime);

        return wTarget && pTaget;
    }

    public static bool BlendWeight(AnimationState animationState, float targetWeight, float speed, float dTime)
    {
        // A disabled state is enabled with weight 0 first, so fading in starts from zero rather
        // than from an old weight.
        if (!animationState.enabled)
        {
            animationState.weight = 0;
            animationState.enabled = true;
        }

        // MoveTowards steps by at most speed * dTime and lands exactly on the target when it is
        // closer than that, so the equality can become true. Example: weight 0.9, target 1, speed
        // 2 and dTime 0.1 allow a step of 0.2, so the weight becomes 1 and true is returned.
        var reached = (animationState.weight = Mathf.MoveTowards(animationState.weight, targetWeight, speed * dTime)) == targetWeight;
        return reached;
    }

    public static bool BlendPosition(AnimationState animationState, float targetPosition, float speed, float dTime)
    {
        // Uses the same bounded step as BlendWeight, but on normalized time, and it does not touch
        // the enabled flag.
        animationState.normalizedTime = Mathf.MoveTowards(animationState.normalizedTime, targetPosition, speed * dTime);
        var reached = animationState.normalizedTime == targetPosition;
        return reached;
    }

    /// <summary>
    /// Blends the target's weight and position while fading every other state in the collection to
    /// weight 0 at the weight speed. The target is skipped by reference so that it is not faded out
    /// as well.
    /// </summary>
    public static bool CrossFade(AnimationState[] collection, AnimationState target, float targetWeight, float wSpeed, float targetPosition, float pSpeed, float dTime)
    {
        var reached = Blend(target, targetWeight, wSpeed, targetPosition, pSpeed, dTime);

        for (int i = 0; i < collection.Length; i++)
        {
            var curFadingAnimState = collection[i];
            if (curFadingAnimState == target)
            {
                continue;
            }
            // &= evaluates its right side every time, so every state still advances after reached
            // has become false. The result is true only when the target and all the others are
            // done.
            reached &= BlendWeight(curFadingAnimState, 0, wSpeed, dTime);
        }

        return reached;
    }

    public static bool CrossFade(AnimationState[] collection, AnimationState target, float targetWeight, float wSpeed, float dTime)
    {
        var reached = BlendWeight(target, targetWeight, wSpeed, dTime);

        for (int i = 0; i < collection.Length; i++)
        {
            var curFadingAnimState = collection[i];
            if (curFadingAnimState == target)
            {
                continue;
            }
            reached &= BlendWeight(curFadingAnimState, 0, wSpeed, dTime);
        }

        return reached;
    }

    public static AnimationState[] GetAnimationStateCollection(UnityEngine.Animation animation, params string[] names)
    {
        AnimationState[] collection = new AnimationState[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            collection[i] = animation[names[i]];
        }
        return collection;
    }

    public static AnimationState[] GetAnimationStateCollection(UnityEngine.Animation animation)
    {
        AnimationState[] collection = new AnimationState[animation.GetClipCount()];
        int i = 0;
        foreach (AnimationState item in animation)
        {
            collection[i] = item;
            i++;
        }
        return collection;
    }

    public static void SetAllAnimationsEnabledState(UnityEngine.Animation animation, bool enabled)
    {
        foreach (AnimationState item in animation)
        {
            item.enabled = enabled;
        }
    }
}

public class AnimationsController
{
    public AnimationsController(Animation animation)
    {
        Animation = animation;

        if (animation == null)
        {
            throw new System.ArgumentNullException("animation");
        }

        //animation states init
        AnimationStates = AnimationUtils.GetAnimationStateCollection(animation).Convert(animState => new AnimationStateExtended(animState));
    }

    private Animation Animation { get; set; }

    public AnimationStateExtended[] AnimationStates { get; protected set; }

    public IAnimationControllerBlender AnimationControllerBlender { get; set; }

    /// <summary>
    /// Does nothing while no blender is assigned; otherwise it passes this controller and the frame
    /// time to the blender.
    /// </summary>
    public void Update(float dTime)
    {
        if (AnimationControllerBlender == null)
        {
            return;
        }

        AnimationControllerBlender.Update(this, dTime);
    }
}

public class FadeInAndPlayAnimationControllerBlender : IAnimationControllerBlender
{
    public FadeInAndPlayAnimationControllerBlender(AnimationState targetAnim, float fadeInSpeed, float fadeOutSpeed)
    {
        // Steps for the target state, in the listed order: freeze it, rewind it to 0 seconds,
        // raise its weight to 1, restore its base speed, wait for the clip to end, then freeze it
        // again. Run in that order, the clip fades in on its first frame and starts playing only
        // at full weight. For an enabled state the wait needs ClampForever to finish.
        var targetAnimSequencedBlender = new SequencedASBAnimationControllerBlender(animState => animState == targetAnim,
                                                            new PauseASB(),
                                                            new SetTimeASB(0),
                                                            new FadeInASB(fadeInSpeed),
                                                            new RestoreSpeedASB(),
                                                            new WaitTillEndASB(),
                                                            new PauseASB());

        // Every other state on the target's layer is frozen, faded to weight 0 and rewound, so it
        // sits at its start when it is next faded in. States on other layers are left alone.
        var otherAnimations = new SequencedASBAnimationControllerBlender(animState => animState != targetAnim && animState.layer == targetAnim.layer,
                                                        new PauseASB(),
                                                        new FadeOutASB(fadeOutSpeed),
                                                        new SetTimeASB(0));

        // Both sequences are combined into one blender; this class forwards Update to it and
        // copies its IsDone.
        var multipleAnimationsController = new MultipleAnimationControllerBlender(targetAnimSequencedBlender,otherAnimations);

        this.AnimationControllerBlender = multipleAnimationsController;
    }

    private IAnimationControllerBlender AnimationControllerBlender { get; set; }

    /// <summary>
    /// If all animations are blended
    /// </summary>
    public bool IsDone { get; protected set; }

    public void Update(AnimationsController animationsController, float dTime)
    {
        AnimationControllerBlender.Update(animationsController, dTime);
        // IsDone is copied after each Update, so it stays false until the first Update has run.
        this.IsDone = AnimationControllerBlender.IsDone;
    }
}

public class FadeOutAnimationControllerBlender : IAnimationControllerBlender
{
    public FadeOutAnimationControllerBlender(AnimationState targetAnim, float fadeOutSpeed)
    {
        // Unlike the fade-in variant, the target gets the same freeze, fade-to-0 and rewind steps
        // as the other states on its layer, so the whole layer ends at weight 0.
        var targetAnimSequencedBlender = new SequencedASBAnimationControllerBlender(animState => animState == targetAnim,
                                                            new PauseASB(),
                                                            new FadeOutASB(fadeOutSpeed),
                                                            new SetTimeASB(0));

        var otherAnimations = new SequencedASBAnimationControllerBlender(animState => animState != targetAnim && animState.layer == targetAnim.layer,
                                                        new PauseASB(),
                                                        new FadeOutASB(fadeOutSpeed),
                                                        new SetTimeASB(0));

        var multipleAnimationsController = new MultipleAnimationControllerBlender(targetAnimSequencedBlender, otherAnimations);

        this.AnimationControllerBlender = multipleAnimationsController;
    }

    private IAnimationControllerBlender AnimationControllerBlender { get; set; }

    /// <summary>
    /// If all animations are blended
    /// </summary>
    public bool IsDone { get; protected set; }

    public void Update(AnimationsController animationsController, float dTime)
    {
        AnimationControllerBlender.Update(animationsController, dTime);
        this.IsDone = AnimationControllerBlender.IsDone;
    }
}
