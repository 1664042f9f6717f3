/*
 * Moves and rotates target to match this component's own world position and rotation. A null
 * target throws.
 */
using UnityEngine;
using System;

public class SetTransformCutsceneActionComponent : ICutsceneActionComponent 
{
	public Transform	target;

	#region implemented abstract members of ICutsceneActionComponent
	
	protected override void OnDoAction (ICutsceneController controller)
	{
		base.OnDoAction (controller);
		
		if (target == null)
		{
			throw new NullReferenceException("target");
		}
		
		Transform transform = target.transform;
		transform.position = this.transform.position;
		transform.rotation = this.transform.rotation;
	}
	#endregion
}
