/*
 * Starts one sound in Start that follows soundSource, or this transform when none is set, and can
 * fade it in from silence. When enableDisableAware is set, disabling the object stops the sound
 * and re-enabling it plays it again. With smoothEnableDisable, it instead swaps a fade-out task
 * and a fade-in task through the task manager. OnDestroy either fades the sound out with a task
 * told to destroy it, or destroys it at once, and then drops the reference.
 */
using UnityEngine;

public class PlaySoundComponent : MonoBehaviour
{
	public Transform soundSource;
	public SoundInfoData soundInfoData;
	public bool loop;
	
	public bool enableDisableAware;
	
	public bool smoothEnableDisable;
	
	public bool smoothAmplifyOnStart;
	public float smoothDimnishSpeed = 1;
	public float smoothAmplifySpeed = 1;
	
	public ISoundData SoundData { get; set; }
	
	private DimnishSoundTask DimnishSoundTask { get; set; }
	private AmplifySoundTask AmplifySoundTask { get; set; }

	private void Start()
	{
		var soundInfo = new SoundInfo(soundInfoData);
		soundInfo.Loop = loop;
		
		if(soundSource == null)
			soundSource = transform;
		
		soundInfo.Position = new Vector3Transform(soundSource);
		
		SoundData = GameRoot.Instance.SoundManager.PlaySound(soundInfo);
		
		if(smoothAmplifyOnStart)
		{
			SoundData.Volume = 0;
			AmplifySoundTask = new AmplifySoundTask(SoundData, smoothAmplifySpeed);
			GameRoot.Instance.TaskManager.Add(AmplifySoundTask);
		}
	}
	
	private void OnEnable()
	{
		// OnEnable runs before Start on the first enable, so SoundData is still null then and the
		// sound is started by Start instead.
		if(SoundData == null)
			return;
		
		if(!enableDisableAware)
			return;
		
		if(smoothEnableDisable)
		{
			// The pending fade-out is removed first so that only the new fade-in task drives the
			// volume.
			GameRoot.Instance.TaskManager.Remove(DimnishSoundTask);
			DimnishSoundTask = null;
			AmplifySoundTask = new AmplifySoundTask(SoundData, smoothAmplifySpeed);
			GameRoot.Instance.TaskManager.Add(AmplifySoundTask);
		}
		else
		{
			SoundData.Play();
		}
	}
	
	private void OnDisable()
	{
		if(SoundData == null)
			return;
		
		if(!enableDisableAware)
			return;
		
		if(smoothEnableDisable)
		{
			// Mirror of OnEnable: the fade-in is cancelled before the fade-out is queued.
			GameRoot.Instance.TaskManager.Remove(AmplifySoundTask);
			AmplifySoundTask = null;
			DimnishSoundTask = new DimnishSoundTask(SoundData, smoothDimnishSpeed, false);
			GameRoot.Instance.TaskManager.Add(DimnishSoundTask);
		}
		else
		{
			SoundData.Stop();
		}
	}
	
	private void OnDestroy()
	{
		if(SoundData != null && !SoundData.IsDestroyed)
		{
			if(enableDisableAware && smoothEnableDisable)
			{
				GameRoot.Instance.TaskManager.Remove(DimnishSoundTask);
				GameRoot.Instance.TaskManager.Remove(AmplifySoundTask);
				// The last argument is true here, unlike in OnDisable, so the fade-out ends by
				// destroying the sound.
				DimnishSoundTask = new DimnishSoundTask(SoundData, smoothDimnishSpeed, true);
				GameRoot.Instance.TaskManager.Add(DimnishSoundTask);
			}
			else
			{
				SoundData.Destroy();
			}
			
			// Cleared so that no later callback touches a sound now owned by the fade task or
			// already destroyed.
			SoundData = null;
		}
	}
}
