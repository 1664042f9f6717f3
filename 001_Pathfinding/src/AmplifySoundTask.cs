/*
 * Fades a sound in as a per-frame task: each Update adds AmplifySpeed × dTime to the volume, and
 * the task ends when the volume reaches 1 or the sound is destroyed, while FixedUpdate does
 * nothing.
 */
using System;
using UnityEngine;

class AmplifySoundTask : ITask {
	
	public AmplifySoundTask(ISoundData soundData, float amplifySpeed)
	{
		if (soundData == null)
		{
			throw new ArgumentNullException ("soundData");
		}

		SoundData = soundData;
		AmplifySpeed = amplifySpeed;
	}
	
	public float AmplifySpeed
	{
		get;
		set;
	}
	
	public ISoundData SoundData 
	{
		get;
		protected set;
	}
	
	#region ITask implementation
	public TaskResult Update (float dTime)
	{
		if (SoundData.IsDestroyed)
		{
			return TaskResult.End;
		}
		
		float volume = SoundData.Volume;
		volume += AmplifySpeed * dTime;
		// Overshoot is clamped, e.g. 0.5 + 2 × 0.3 = 1.1 becomes 1.
		if (volume >= 1)
		{
			volume = 1;
			SoundData.Volume = volume;
			return TaskResult.End;
		}
		
		SoundData.Volume = volume;
		
		return TaskResult.Continue;
	}

	public TaskResult FixedUpdate (float fixedDTime)
	{
		return TaskResult.Continue;
	}
	#endregion
}
