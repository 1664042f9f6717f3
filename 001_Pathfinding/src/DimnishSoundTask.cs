/*
 * Fades a sound out as a per-frame task, lowering the volume by DimnishSpeed × dTime until it
 * reaches 0 and then destroying the sound if DestroyAfterDimnishing is set; a destroyed sound ends
 * the task at once.
 */
using System;
using UnityEngine;

class DimnishSoundTask : ITask {
	
	public DimnishSoundTask(ISoundData soundData, float dimnishSpeed, bool destroyAfterDimnishing)
	{
		if (soundData == null)
		{
			throw new ArgumentNullException ("soundData");
		}

		SoundData = soundData;
		DimnishSpeed = dimnishSpeed;
		DestroyAfterDimnishing = destroyAfterDimnishing;
	}
	
	public float DimnishSpeed
	{
		get;
		set;
	}
	
	public bool DestroyAfterDimnishing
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
		volume -= DimnishSpeed * dTime;
		if (volume <= 0)
		{
			// Undershoot is clamped, e.g. 0.2 − 1 × 0.5 = −0.3 becomes 0.
			volume = 0;
			SoundData.Volume = volume;
			if (DestroyAfterDimnishing)
			{
				SoundData.Destroy();
			}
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
