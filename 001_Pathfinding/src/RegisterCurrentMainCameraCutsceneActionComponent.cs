/*
 * Registers whatever camera is the main camera at the moment the action runs under
 * registerationName, so later actions can look it up by that name.
 */
using UnityEngine;

public class RegisterCurrentMainCameraCutsceneActionComponent : ICutsceneActionComponent 
{
	public string registerationName;
	
	#region implemented abstract members of ICutsceneActionComponent
	
	protected override void OnDoAction (ICutsceneController controller)
	{
		base.OnDoAction (controller);
		
		var mainCamera	= GameRoot.Instance.CameraManager.MainCamera;

		controller.RegisterObject(registerationName, mainCamera.Value);
	}
	
	#endregion
}
