/*
 * Keeps this object parallel to the main camera's view plane each frame, re-caching the camera
 * transform whenever the camera manager's MainCamera value changes.
 */
using UnityEngine;

public class CameraFacingBillboardComponent : MonoBehaviour {
    private Camera m_Camera;
    private Transform cameraTransform;

    void Start() {
        GameRoot.Instance.CameraManager.MainCamera.ValueChanged += MainCamera_ValueChanged;

        this.UpdateCameraInfo();
    }

    private void MainCamera_ValueChanged(object sender, ValueChangedEventArgs<Camera> args) {
        this.UpdateCameraInfo();
    }

    private void UpdateCameraInfo() {
        this.m_Camera = GameRoot.Instance.CameraManager.MainCamera.Value;
        if (this.m_Camera != null) {
            cameraTransform = this.m_Camera.transform;
        } else {
            cameraTransform = null;
        }
    }

    void Update() {
        if (cameraTransform == null) {
            return;
        }

        // Points forward opposite the camera's forward and uses the camera's up, rather than
        // turning toward the camera's position.
        transform.LookAt(transform.position + cameraTransform.rotation * Vector3.back, cameraTransform.rotation * Vector3.up);
    }
}
