/*
 * Sets every non-null object in gameObjects active or inactive according to activeState. Null
 * entries are skipped.
 */
using UnityEngine;

public class SetActiveCutsceneActionComponent : ICutsceneActionComponent 
{
	public GameObject[] gameObjects;
	public bool activeState = true;
	
	#region implemented abstract members of ICutsceneActionComponent
	
	protected override void OnDoAction (ICutsceneController controller)
	{
		base.OnDoAction (controller);
		
		foreach (var gObject in this.gameObjects)
		{
			if (gObject != null)
			{
				gObject.SetActive(this.activeState);
			}
		}
	}
	
	#endregion
}
