/*
 * Plays the sounds of soundInfoDataCollection one after another, in a loop, from a coroutine
 * started on enable. After an optionally randomized initial pause, it plays the next sound, waits
 * until that sound is destroyed, then pauses before the following one. PlaySoundNow lets other
 * code interrupt with its own sound: the current sound is faded out and destroyed, and the new
 * sound becomes CurrentSoundData, so the sequencer waits on it instead.
 */
using UnityEngine;
using System.Collections;

public class SequenceSoundControllerComponent : MonoBehaviour
{
	public SoundInfoDataCollection soundInfoDataCollection;

	public float pauseTime = 5;

	public float initialPauseTime;
	public float initialPauseTimeDeviation;
	
	public float pauseTimeDeviation;
	
	public Transform soundPosition;

	private ISoundData CurrentSoundData { get; set; }

	/// <summary>
	/// Starts at -1 so the first PlaySound advances to index 0; after the last sound it wraps back
	/// to 0.
	/// </summary>
	private int currentSound = -1;

	private IEnumerator SoundSequencer()
	{
		// The random call is skipped when there is no deviation.
		float startPauseTime = initialPauseTimeDeviation != 0 ? MathUtils.RandomDeviation(initialPauseTime, initialPauseTimeDeviation) : initialPauseTime;
		yield return new WaitForSeconds(startPauseTime);
		
		while(true)
		{
			PlaySound();
			
			// The nested iterator is stepped by hand, passing each of its yields up, so the wait
			// happens inside this coroutine.
			var wt = WaitForSoundDestruction();
			while(wt.MoveNext())
				yield return wt.Current;
			
			var nextPauseTime = pauseTimeDeviation != 0 ? MathUtils.RandomDeviation(pauseTime, pauseTimeDeviation) : pauseTime;
			yield return new WaitForSeconds(nextPauseTime);
		}
	}
	
	private void PlaySound()
	{
		currentSound++;
		var soundCount = soundInfoDataCollection.sounds.Length;
		if(currentSound >= soundCount)
		{
			currentSound = 0;
		}
		
		SoundInfo soundInfo = new SoundInfo(soundInfoDataCollection.sounds[currentSound], true);
		
		if(soundPosition != null)
			soundInfo.Position = new Vector3Transform(soundPosition);
		
		CurrentSoundData = GameRoot.Instance.SoundManager.PlaySound(soundInfo);
	}
	
	public ISoundData PlaySoundNow(SoundInfo soundInfo, float dimnishSpeedForPreviousSound)
	{
		if(CurrentSoundData != null)
		{
			//make current sound to be dimnished and destroyed
			var task = new DimnishSoundTask(CurrentSoundData, dimnishSpeedForPreviousSound, true);
			GameRoot.Instance.TaskManager.Add(task);
		}
		
		CurrentSoundData = GameRoot.Instance.SoundManager.PlaySound(soundInfo);
		return CurrentSoundData;
	}
	
	private IEnumerator WaitForSoundDestruction()
	{
		// CurrentSoundData is re-read every frame, so a sound swapped in by PlaySoundNow is waited
		// on instead of the old one.
		while(!CurrentSoundData.IsDestroyed)
			yield return null;
	}

	private void OnEnable()
	{
		// An empty collection starts nothing. Because currentSound survives a disable, re-enabling
		// continues the order after an initial pause.
		if(soundInfoDataCollection.sounds.Length > 0)
			StartCoroutine(SoundSequencer());
	}
	
	private void OnDisable()
	{
		// The sound is only stopped on disable; it is destroyed in OnDestroy.
		if(CurrentSoundData != null && !CurrentSoundData.IsDestroyed)
		{
			CurrentSoundData.Stop();
		}
	}
	
	private void OnDestroy()
	{
		if(CurrentSoundData != null)
		{
			CurrentSoundData.Destroy();
		}
	}
}
