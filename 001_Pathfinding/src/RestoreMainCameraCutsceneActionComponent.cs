/*
 * Triggers an early restore of the main camera saved by a
 * PreserveMainCameraCutsceneActionComponent registered under componentRegisterationName. An
 * unknown name or an object of another type throws. After Restore, that component's own cleanup
 * does nothing further.
 */
using UnityEngine;

public class RestoreMainCameraCutsceneActionComponent : ICutsceneActionComponent 
{
	public string componentRegisterationName;
	
	
	#region implemented abstract members of ICutsceneActionComponent
	
	protected override void OnDoAction (ICutsceneController controller)
	{
		base.OnDoAction (controller);
		
		var PreserveMainCameraComponent = controller.GetObject(this.componentRegisterationName) as PreserveMainCameraCutsceneActionComponent;
		
		if (PreserveMainCameraComponent == null)
		{
			throw new GameException("componentRegisterationName: " + this.componentRegisterationName + " is not of type: " + typeof(PreserveMainCameraCutsceneActionComponent).Name);
		}
		
		PreserveMainCameraComponent.Restore();
		
	}

	#endregion
}
