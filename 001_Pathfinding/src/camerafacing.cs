/*
 * Turns this object toward the current main camera after each frame's updates, using the camera's
 * up vector. The camera manager's MainCamera value is read in Awake and again whenever it changes.
 * While there is no camera, the object keeps its last rotation.
 */
using UnityEngine;

public class CameraFacing : MonoBehaviour
{
	private Transform Transform { get; set; }
	private Camera Camera { get; set; }
	private Transform CameraTransform { get; set; }
	
	private void Awake()
	{
		Transform = transform;
		Camera = Camera.main;
		CameraTransform = Camera != null ? Camera.transform : null;
		
		GameRoot.Instance.CameraManager.MainCamera.ValueChanged += MainCamera_ValueChanged;
		UpdateCameraInfo();
	}

	private void MainCamera_ValueChanged(object sender, ValueChangedEventArgs<Camera> args)
	{
		UpdateCameraInfo();
	}
	
	private void UpdateCameraInfo()
	{
		Camera = GameRoot.Instance.CameraManager.MainCamera.Value;
		if (Camera != null)
		{
			CameraTransform = Camera.transform;
		}
		else
		{
			CameraTransform = null;
		}
	}
	
	private void LateUpdate()
	{
		if (CameraTransform != null)
			Transform.LookAt(CameraTransform, CameraTransform.up);
	}
}
