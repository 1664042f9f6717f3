/*
 * Registers cameraToRegister with the cutscene controller under registerationName, so later
 * actions can look it up by that name. A missing camera throws before anything is registered.
 */
using UnityEngine;

public class RegisterCameraCutsceneActionComponent : ICutsceneActionComponent 
{
	public string registerationName;
	public Camera cameraToRegister;
	
	#region implemented abstract members of ICutsceneActionComponent
	
	protected override void OnDoAction (ICutsceneController controller)
	{
		base.OnDoAction (controller);
		
		if (cameraToRegister == null)
		{
			throw new System.NullReferenceException("cameraToRegister");
		}
		
		controller.RegisterObject(registerationName, cameraToRegister);
	}
	
	#endregion
}
