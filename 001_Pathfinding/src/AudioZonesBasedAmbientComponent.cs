/*
 * Drives looping ambient sounds from the main camera's position. In Start each AudioZonesData
 * entry collects its zone components once; after that, every frame each entry plays its own
 * looping sound at a volume equal to the strongest influence among its zones. The largest
 * influence across all entries sets the fallback loop to one minus that value, so the fallback
 * fades in as the camera leaves every zone. Sounds are created lazily on the first update that
 * finds a camera. OnDisable mutes every sound this component owns, and OnDestroy destroys them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AudioZonesBasedAmbientComponent : MonoBehaviour
{
	public AudioZonesData[] audioZonesData;
	public SoundInfoData fallbackSound;

	private ISoundData FallbackSoundData
	{
		get;
		set;
	}

	private void Start()
	{
		foreach(var data in audioZonesData)
			data.GetherData();
		UpdateSounds();
	}

	private void Update()
	{
		UpdateSounds();
	}

	private void UpdateSounds()
	{
		Camera camera = GameRoot.Instance.CameraManager.MainCamera.Value;
		if(camera == null)
			return;
		
		Vector3 cameraPosition = camera.transform.position;
		
		// Starts at zero, so when there are no entries or no zone reaches the camera, the fallback
		// plays at full volume. For example, a best influence of 0.3 leaves the fallback at 0.7.
		float maxAudioZonesInfluence = 0;
		// Every entry's Update is called, not just the winner's, because each call also sets that
		// entry's own volume.
		foreach(var data in audioZonesData)
			maxAudioZonesInfluence = Mathf.Max(data.Update(cameraPosition), maxAudioZonesInfluence);
		
		//if no audiozone affects perceivable now, turn on fallback audio
		if(fallbackSound.soundName != SoundName._none)
		{
			// Started once, on the first frame that has a camera, and then reused with only its
			// volume changing.
			if(FallbackSoundData == null)
			{
				FallbackSoundData = GameRoot.Instance.SoundManager.PlaySound(new SoundInfo(fallbackSound) { Loop = true });
			}
			
			float fallbackVolume = 1 - maxAudioZonesInfluence;
			FallbackSoundData.Volume = fallbackVolume;
		}
	}
	
	private void OnDisable()
	{
		if(FallbackSoundData != null)
		{
			FallbackSoundData.Volume = 0;
		}
		
		foreach(var data in audioZonesData)
			if(data.SoundData != null)
				data.SoundData.Volume = 0;
	}
	
	private void OnDestroy()
	{
		if(FallbackSoundData != null)
		{
			FallbackSoundData.Destroy();
		}
		
		foreach(var data in audioZonesData)
			data.Destroy();
	}

	[Serializable]
	public class AudioZonesData : Destroyable, IAudioZone
	{
		public SoundInfoData soundInfoData;
		
		public UnityEngine.Transform[] audioZones;
		protected IAudioZone[] AudioZones
		{
			get;
			set;
		}
		
		public ISoundData SoundData
		{
			get;
			protected set;
		}
		
		public void GetherData()
		{
			// A missing sound name throws from the owner's Start, before any sound is played.
			if(soundInfoData.soundName == SoundName._none)
				throw new GameException("soundName was not set");
			
			//preload audiozone components
			List<IAudioZoneComponent> audioZoneComponents = new List<IAudioZoneComponent>(audioZones.Length);
			foreach(var zoneComponent in audioZones)
				audioZoneComponents.AddRange(ObjectUtils.FindComponentsDown<IAudioZoneComponent>(zoneComponent));
			
			//remove disabled audio zones
			audioZoneComponents.RemoveAll(x => !x.enabled || !x.gameObject.activeInHierarchy);
			
			//convert to zone interface
			AudioZones = audioZoneComponents.ConvertAll(x => x.AudioZone).ToArray();
		}
		
		/// <summary>
		/// Starts the entry's looping sound on the first call, sets its volume to the current
		/// influence and returns that influence so the owner can compute the fallback volume.
		/// </summary>
		public float Update(UnityEngine.Vector3 cameraPosition)
		{
			if(SoundData == null)
			{
				SoundInfo soundInfo = new SoundInfo(soundInfoData);
				soundInfo.Loop = true;
				SoundData = GameRoot.Instance.SoundManager.PlaySound(soundInfo);
			}

			float influence = GetInfluence(cameraPosition);
			
			SoundData.Volume = influence;
			
			return influence;
		}
		
		/// <summary>
		/// Takes the maximum over all zones, so overlapping zones never add up past the strongest
		/// one; an empty zone array gives 0.
		/// </summary>
		public float GetInfluence(UnityEngine.Vector3 position)
		{
			float maxInfluence = 0;
			foreach(var zone in AudioZones)
				maxInfluence = Mathf.Max(zone.GetInfluence(position), maxInfluence);
			return maxInfluence;
		}
		
		protected override void OnDestroy()
		{
			// Skips sounds already destroyed elsewhere so Destroy is not called twice.
			if(SoundData != null && !SoundData.IsDestroyed)
				SoundData.Destroy();
			
			base.OnDestroy();
		}
	}

}
