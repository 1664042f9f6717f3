/*
 * Implements IBlindSpellTarget by forwarding each Blind call to an Action given at construction,
 * while BlindSpellData holds a duration and a value that are set once in its constructor.
 */
using System;
using UnityEngine;

#region BlindEffectData

public class BlindSpellData
{
	public BlindSpellData(float duration, float value)
	{
        this.Duration = duration;
		this.Value = value;
	}
	
    public float Duration { get; protected set; }

    public float Value { get; protected set; }
}
#endregion

public class BlindSpellTargetDelegated : IBlindSpellTarget
{
    public BlindSpellTargetDelegated(Action<BlindSpellData> blindDelegate)
	{
        // A null delegate is rejected here, so Blind never has to check before invoking.
        if (blindDelegate == null)
        {
            throw new ArgumentNullException("blindDelegate");
        }

        this.BlindDelegate = blindDelegate;
    }
	
    public Action<BlindSpellData> BlindDelegate { get; protected set; }

    public void Blind(BlindSpellData blindSpellData)
    {
        this.BlindDelegate.Invoke(blindSpellData);
    }
}
