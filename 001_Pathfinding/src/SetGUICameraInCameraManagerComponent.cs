/*
 * At Awake, registers the assigned GUI camera with the camera manager, throwing if unset.
 */
using System;
using UnityEngine;

public class SetGUICameraInCameraManagerComponent : MonoBehaviour {
	public Camera guiCamera;

	void Awake() {
		if (guiCamera == null) {
			throw new NullReferenceException("guiCamera");
		}
		GameRoot.Instance.CameraManager.GUICamera.Value = guiCamera;
	}
}
