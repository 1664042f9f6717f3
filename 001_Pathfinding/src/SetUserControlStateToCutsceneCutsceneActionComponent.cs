/*
 * Puts the game into a new cutscene user control state when the action runs. Cleanup sets the
 * state to null only when resetStateOnCleanup is set, and that flag defaults to false.
 */
using UnityEngine;

public class SetUserControlStateToCutsceneCutsceneActionComponent : ICutsceneActionComponent 
{
	public bool		resetStateOnCleanup;
	
	
	#region implemented abstract members of ICutsceneActionComponent
	
	protected override void OnDoAction (ICutsceneController controller)
	{
		base.OnDoAction (controller);
		
		GameRoot.Instance.UserControlState = new CutsceneUserControlState();
		
	}
	
	protected override void OnCleanUp ()
	{
		base.OnCleanUp ();
		
		if (resetStateOnCleanup)
		{
			GameRoot.Instance.UserControlState = null;
		}
	}
	
	#endregion
	
	
}
