/*
 * Observable main and GUI cameras, plus helpers that return a bool and output the main camera's
 * look-at point, the point under the cursor filtered by a layer mask, or the ray under the cursor.
 */
using UnityEngine;
public interface ICameraManager
{
    IValueObject<Camera> MainCamera { get; }
    IValueObject<Camera> GUICamera { get; }
    bool GetMainCameraLookAtPoint(LayerMask rayOccludersMask, out Vector3 point);
    bool GetMainCameraPointUnderCursor(LayerMask rayOccludersMask, out Vector3 point);
    bool GetMainCameraRayUnderCursor(out Ray ray);
}
