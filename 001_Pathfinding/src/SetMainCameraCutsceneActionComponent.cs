/*
 * Switches the main camera to mainCamera, or to a camera registered on the controller under
 * registeredCamera; exactly one of the two must be set. It can deactivate the old camera, activate
 * the new one and copy the old camera's skybox material. Only then does it publish the new camera
 * through the camera manager.
 */
using UnityEngine;

public class SetMainCameraCutsceneActionComponent : ICutsceneActionComponent 
{
	public Camera	mainCamera;
	public string	registeredCamera;
	public bool		disablePreviousCamera = true;
	public bool		enableNewCamera = true;
	public bool		copySkybox = true;
	
	#region implemented abstract members of ICutsceneActionComponent
	protected override void OnDoAction (ICutsceneController controller)
	{
		base.OnDoAction (controller);
		
		if (mainCamera == null && string.IsNullOrEmpty(registeredCamera))
		{
			throw new GameException("mainCamera or registeredCamera has to be set");
		}
		
		if (mainCamera != null && !string.IsNullOrEmpty(registeredCamera))
		{
			throw new GameException("mainCamera and registeredCamera cannot be set at the same time");
		}
		
		
		Camera newCamera = this.mainCamera;
		if (newCamera == null)
		{
			// This is reached only when registeredCamera is set. If the lookup yields null, the
			// later steps skip their work and the main camera becomes null.
			newCamera = controller.GetObject<Camera>(this.registeredCamera);
		}
		
		
		Camera previousCamera = GameRoot.Instance.CameraManager.MainCamera.Value;

		//disable previous camera
		if (disablePreviousCamera && previousCamera != null)
		{
			previousCamera.gameObject.SetActive(false);
		}
		
		//enable new camera
		if(enableNewCamera && newCamera != null)
		{
			newCamera.gameObject.SetActive(true);	
		}
		
		if (copySkybox && previousCamera != null && newCamera != null)
		{
			Skybox skybox = previousCamera.GetComponent<Skybox>();
			
			if (skybox != null)
			{
				
				Skybox newCameraSkybox = newCamera.GetComponent<Skybox>();
				
				if (newCameraSkybox == null)
				{
					// A Skybox is added to the new camera when it has none, so the copied material
					// always has somewhere to go.
					newCameraSkybox = newCamera.gameObject.AddComponent<Skybox>();
				}
				
				newCameraSkybox.material = skybox.material;
			}
		}
		
		
		GameRoot.Instance.CameraManager.MainCamera.Value = newCamera;
	}
	#endregion
}
