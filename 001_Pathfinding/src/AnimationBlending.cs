/*
 * Defines small per-state animation steps, each implementing IAnimationStateBlender with an Update
 * that acts on one AnimationStateExtended and returns true once its effect is reached. The weight
 * steps ease the state's weight toward 1 or 0 through AnimationUtils.BlendWeight, so they may
 * return false for several calls. The speed, time and weight setters apply their value at once and
 * finish in the same call. WaitTillEndASB finishes only for a disabled state, or for a
 * ClampForever state that has reached its normalized end. PauseASB sets speed to 0 and
 * RestoreSpeedASB puts back the wrapper's BaseSpeed, so they work as a pair.
 */
using UnityEngine;

public class BlendWeightASB : IAnimationStateBlender
{
    public BlendWeightASB(float blendTarget, float blendSpeed)
    {
        // Zero and negative speeds are rejected because the weight moves at most BlendSpeed *
        // dTime per call, so a zero speed would leave it where it is.
        if(blendSpeed <=0)
        {
            throw new GameException("Blend speed has to be > 0!");
        }
        this.BlendTarget = blendTarget;
        this.BlendSpeed = blendSpeed;
    }

    public float BlendTarget { get; set; }
    public float BlendSpeed { get; set; }

    public bool Update(AnimationStateExtended animationStateExtended, float dTime)
    {
        return AnimationUtils.BlendWeight(animationStateExtended.AnimationState, BlendTarget, BlendSpeed, dTime);
    }
}

public class FadeInASB : BlendWeightASB
{
    public FadeInASB(float blendSpeed)
        : base(1,blendSpeed)
    {
        
    }
}


public class FadeOutASB : BlendWeightASB
{
    public FadeOutASB(float blendSpeed)
        : base(0, blendSpeed)
    {

    }
}

public class PauseASB : SetAnimationSpeedASB
{
    public PauseASB ()
        : base(0){
    }
}

public class RestoreSpeedASB : IAnimationStateBlender
{
    public RestoreSpeedASB(){
    }

    public bool Update(AnimationStateExtended animationStateExtended, float dTime)
    {
        // BaseSpeed is the speed read from the state when AnimationStateExtended was constructed,
        // unless it was reassigned later.
        animationStateExtended.Speed = animationStateExtended.BaseSpeed;
        return true;
    }
}


public class SetAnimationSpeedASB : IAnimationStateBlender
{
    public SetAnimationSpeedASB(float speed)
    {
        this.Speed = speed;
    }

    public float Speed { get; set; }

    public bool Update(AnimationStateExtended animationStateExtended, float dTime)
    {
        animationStateExtended.Speed = Speed;
        return true;
    }

    
}

public class SetTimeASB : IAnimationStateBlender
{
    public SetTimeASB(float targetTime)
        : this(targetTime, AnimationTimeType.Seconds)
    {
    }

    public SetTimeASB(float targetTime, AnimationTimeType timeType)
    {
        TimeType = timeType;
        TargetTime = targetTime;
    }

    public AnimationTimeType TimeType { get; set; }
    public float TargetTime { get; set; }

    public bool Update(AnimationStateExtended animationStateExtended, float dTime)
    {
        switch (TimeType)
        {
            case AnimationTimeType.Normalized:
                animationStateExtended.NormalizedTime = TargetTime;
                break;
            case AnimationTimeType.Seconds:
                animationStateExtended.Time = TargetTime;
                break;
            default:
                break;
        }
        return true;
    }
}

public class SetWeight : IAnimationStateBlender
{
    public SetWeight(float targetWeight)
    {
        TargetWeight = targetWeight;
    }

    public float TargetWeight
    {
        get;
        set;
    }

    public bool Update(AnimationStateExtended animationStateExtended, float dTime)
    {
        animationStateExtended.Weight = TargetWeight;
        return true;
    }
}

public class WaitTillEndASB : IAnimationStateBlender
{
    public WaitTillEndASB()
    {
    }

    public bool Update(AnimationStateExtended animationStateExtended, float dTime)
    {
        if (!animationStateExtended.AnimationState.enabled)
        {
            return true;
        }

        // Under any other wrap mode an enabled state never reports completion, so this step keeps
        // returning false.
        switch (animationStateExtended.WrapMode)
        {
            case WrapMode.ClampForever:
                return animationStateExtended.NormalizedTime >= 1.0f;
            default:
                return false;
        }
    }
}
