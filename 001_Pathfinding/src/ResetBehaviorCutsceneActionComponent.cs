/*
 * Clears the AI behavior of the character supplied by the base class by setting it to null.
 */
using UnityEngine;

public class ResetBehaviorCutsceneActionComponent : ICharacterCutsceneActionComponent 
{
	#region implemented abstract members of ICutsceneActionComponent
	
	protected override void OnDoAction (ICutsceneController controller)
	{
		base.OnDoAction (controller);
		
		this.Character.AgentAI.Behavior = null;
	}
	
	#endregion
	
	
}
