/*
 * Crossfades two looping ambient sounds according to the zoom of the RotationalCamera found from
 * the main camera upward. The near sound plays alone below a switch band, the far sound plays
 * alone above it, and the two blend linearly inside it. Both loops start muted in Start and are
 * adjusted every frame. If no RotationalCamera is found, both are silenced; if there is no main
 * camera, their volumes stay as they were.
 */
using UnityEngine;

public class RotationalCameraBasedAmbientComponent : MonoBehaviour
{
	public SoundInfoData nearAmbientSound;
	public SoundInfoData farAmbientSound;
	
	/// <summary>
	/// The band is switchAreaPosition ± switchAreaExtents in normalized FOV; the defaults give 0.4
	/// to 0.6.
	/// </summary>
	public float switchAreaPosition = 0.5f, switchAreaExtents = 0.1f;
	
	public ISoundData NearAmbientSoundData { get; set; }
	public ISoundData FarAmbientSoundData { get; set; }

	private void Start()
	{
		// Both sounds are required; a missing name throws from Start.
		if(nearAmbientSound.soundName == SoundName._none)
			throw new GameException("nearAmbientSound.soundName cannot be "+SoundName._none);
		
		var nearSoundInfo = new SoundInfo(nearAmbientSound);
		nearSoundInfo.Loop = true;
		NearAmbientSoundData = GameRoot.Instance.SoundManager.PlaySound(nearSoundInfo);
		NearAmbientSoundData.Volume = 0;
		
		if(farAmbientSound.soundName == SoundName._none)
			throw new GameException("farAmbientSound.soundName cannot be "+SoundName._none);
		
		var farSoundInfo = new SoundInfo(farAmbientSound);
		farSoundInfo.Loop = true;
		FarAmbientSoundData = GameRoot.Instance.SoundManager.PlaySound(farSoundInfo);
		FarAmbientSoundData.Volume = 0;
	}

	private void Update()
	{
		UpdateSounds();
	}

	private void UpdateSounds()
	{
		Camera camera = GameRoot.Instance.CameraManager.MainCamera.Value;
		if(camera != null)
		{
			RotationalCamera rotationalCamera = ObjectUtils.FindComponentUp<RotationalCamera>(camera.transform);
			if(rotationalCamera == null)
			{
				NearAmbientSoundData.Volume = 0;
				FarAmbientSoundData.Volume = 0;
				return;
			}
			
			float cameraNormalizedFOV = rotationalCamera.GetCurrentCameraNormalizedFOV();
				
			float dangerAreaBegin = switchAreaPosition - switchAreaExtents;
			float dangerAreaEnd = switchAreaPosition + switchAreaExtents;
				
			if(cameraNormalizedFOV < dangerAreaBegin)
			{
				FarAmbientSoundData.Volume = 0;
				NearAmbientSoundData.Volume = 1;
			}
			else if(cameraNormalizedFOV > dangerAreaEnd)
			{
				FarAmbientSoundData.Volume = 1;
				NearAmbientSoundData.Volume = 0;
			}
			else
			{
				// Position inside the band, from 0 to 1. With the defaults, an FOV of 0.45 gives
				// (0.45-0.4)/0.2 = 0.25, so the near sound plays at 0.75 and the far sound at
				// 0.25.
				float distancePercentage = (cameraNormalizedFOV - dangerAreaBegin) / (dangerAreaEnd - dangerAreaBegin);
				NearAmbientSoundData.Volume = 1 - distancePercentage;
				FarAmbientSoundData.Volume = distancePercentage;
			}
		}
	}
	
	/// <summary>
	/// Update does not run while disabled, so both stay muted until the first frame after the
	/// component is re-enabled.
	/// </summary>
	private void OnDisable()
	{
		NearAmbientSoundData.Volume = 0;
		FarAmbientSoundData.Volume = 0;
	}

	private void OnDestroy()
	{
		NearAmbientSoundData.Destroy();
		FarAmbientSoundData.Destroy();
	}
}
