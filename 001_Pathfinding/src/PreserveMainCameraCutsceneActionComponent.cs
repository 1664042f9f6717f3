/*
 * Stores the current main camera when the action runs and puts it back later. That happens at
 * cleanup, or earlier when another action calls Restore through the name this component registers
 * under. The stored controller also serves as a flag: restoring clears it, so whichever of Restore
 * and cleanup comes second returns at once.
 */
using UnityEngine;

public class PreserveMainCameraCutsceneActionComponent : ICutsceneActionComponent 
{
	public string componentRegisterationName;
	
	//private state
	private Camera StoredCamera{get;set;}
	private ICutsceneController Controller {get;set;}
	
	#region implemented abstract members of ICutsceneActionComponent
	
	protected override void OnDoAction (ICutsceneController controller)
	{
		base.OnDoAction (controller);
		
		this.StoredCamera = GameRoot.Instance.CameraManager.MainCamera.Value;

		this.Controller = controller;
		
		if (!string.IsNullOrEmpty(this.componentRegisterationName))
		{
			this.Controller.RegisterObject(this.componentRegisterationName, this);
		}
		
	}
	
	protected override void OnCleanUp ()
	{
		base.OnCleanUp ();
		
		Restore();
	}
	
	private void PerformCleanupOperations()
	{
		if (this.Controller == null)
		{
			return;
		}
		
		if (!string.IsNullOrEmpty(this.componentRegisterationName))
		{
			this.Controller.DeregisterObject(this.componentRegisterationName);
		}
		
		if (this.StoredCamera != null)
		{
			// The stored camera is reactivated because SetMainCameraCutsceneActionComponent can
			// deactivate the previous camera.
			this.StoredCamera.gameObject.SetActive(true);	
		}
		
		GameRoot.Instance.CameraManager.MainCamera.Value = this.StoredCamera;
		
		this.Controller = null;
	}
	
	#endregion
	
	public void Restore()
	{
		PerformCleanupOperations();
	}
	
}
