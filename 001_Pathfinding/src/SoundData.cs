/*
 * Pairs an AudioSource with its ISoundInfo, copying the info's priority onto the source and
 * caching the source's Transform, which is destroyed along with the sound. Volume and Pitch start
 * at 1 and are stored values only; nothing here writes them to the AudioSource.
 */
using UnityEngine;

public class SoundData : Destroyable, ISoundData
{
	public SoundData(ISoundInfo soundInfo, AudioSource audioSource) : base()
	{
		Volume = 1f;
		Pitch = 1f;

		if (soundInfo == null)
		{
			throw new System.ArgumentNullException("soundInfo");
		}

		if (audioSource == null)
		{
			throw new System.ArgumentNullException("audioSource");
		}

		SoundInfo = soundInfo;
		AudioSource = audioSource;
		AudioSource.priority = (int)soundInfo.SoundPriority;
		Transform = audioSource.transform;
	}

	public ISoundInfo SoundInfo
	{
		get;
		protected set;
	}
	
	#region ISoundData implementation
	public bool IsPlaying
	{
		get
		{
			// Unity's null comparison is also true for a destroyed source, so a destroyed source
			// reports that it is not playing.
			return AudioSource != null && AudioSource.isPlaying;
		}
	}
	
	public AudioSource AudioSource
	{
		get;
		protected set;
	}
	
	public Transform Transform
	{
		get;
		protected set;
	}
	
	public void Play()
	{
		AudioSource.Play();
	}
	
	public void Stop()
	{
		if (AudioSource != null)
		{
			AudioSource.Stop();
		}
	}
	
	public float Volume
	{
		get;
		set;
	}
	
	public float Pitch
	{
		get;
		set;
	}
	#endregion
	#region implemented abstract members of Destroyable
	protected override void OnDestroy()
	{
		ObjectUtils.Destroy(Transform);
		
		base.OnDestroy();
	}
	#endregion
	
	
}
