/*
 * Starts the sound described by sound and keeps the returned handle, so it can be destroyed both
 * before a repeated run and at cleanup.
 */
using UnityEngine;

public class PlaySoundCutsceneActionComponent : ICutsceneActionComponent 
{
	public SoundInfoData sound;
	public bool loop;
	public bool isPositional;
	
	private ISoundData SoundData {get;set;}
	
	#region implemented abstract members of ICutsceneActionComponent
	
	protected override void OnDoAction (ICutsceneController controller)
	{
		base.OnDoAction (controller);
		
		// A sound left from an earlier run is destroyed first, so repeated runs never leave
		// several copies playing.
		if (SoundData != null)
		{
			SoundData.Destroy();
			SoundData = null;
		}
		
		SoundInfo soundInfo = new SoundInfo(sound);
		
		soundInfo.Loop = loop;
		
		if (isPositional)
		{
			
			// Positional sounds follow this component's own transform.
			soundInfo.Position = new Vector3Transform(transform);
		}
		
		this.SoundData = GameRoot.Instance.SoundManager.PlaySound(soundInfo);
		
	}
	
	protected override void OnCleanUp ()
	{
		base.OnCleanUp ();
		
		if (this.SoundData != null)
		{
			this.SoundData.Destroy();
			this.SoundData = null;
		}
	}
	
	
	#endregion
	
}
