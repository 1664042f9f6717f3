/*
 * Clears the game's current user control state by setting it to null when the action runs.
 */
using UnityEngine;

public class ResetUserControlStateCutsceneActionComponent : ICutsceneActionComponent 
{
	#region implemented abstract members of ICutsceneActionComponent
	
	protected override void OnDoAction (ICutsceneController controller)
	{
		base.OnDoAction (controller);
		
		GameRoot.Instance.UserControlState = null;
	}
	
	#endregion
	
	
}
