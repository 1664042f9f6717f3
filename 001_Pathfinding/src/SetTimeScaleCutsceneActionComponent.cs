/*
 * Sets a fixed time scale for the cutscene, and can put back the previous scale and fixed step at
 * cleanup.
 */
using UnityEngine;

public class SetTimeScaleCutsceneActionComponent : ICutsceneActionComponent 
{
	public float timeScale = 0.5f;
	public bool	preserveTimeScale = true;
	
	private float	PreservedTimeScale{get;set;}
	private float	PreservedFixedDeltaTime {get;set;}
	
	#region implemented abstract members of ICutsceneActionComponent
	
	protected override void OnDoAction (ICutsceneController controller)
	{
		base.OnDoAction (controller);
		
		PreservedTimeScale = Time.timeScale;
		Time.timeScale = this.timeScale;
		
		PreservedFixedDeltaTime = Time.fixedDeltaTime;
		if (this.timeScale < 1) 
		{
			// Below 1 the physics step shrinks in proportion, so a 0.02 default at scale 0.5
			// becomes 0.01. At 1 or above the default is used unchanged.
			Time.fixedDeltaTime = GameRoot.Instance.Config.DefaultFixedDeltaTime * this.timeScale;
		}
		else
		{
			Time.fixedDeltaTime = GameRoot.Instance.Config.DefaultFixedDeltaTime;
		}
	}
	
	protected override void OnCleanUp ()
	{
		base.OnCleanUp ();
		
		if(this.preserveTimeScale)
		{
			Time.timeScale = PreservedTimeScale;
			Time.fixedDeltaTime = PreservedFixedDeltaTime;
		}
	}
	
	#endregion
	
}
