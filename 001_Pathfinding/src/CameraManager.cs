using System;

using UnityEngine;

/// <summary>
/// Holds the main and GUI cameras as value objects so that observers can react when either one is
/// replaced.
/// </summary>
public class CameraManager : ICameraManager
{
    private IValueObject<Camera> mainCamera;
    private IValueObject<Camera> guiCamera;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="mainCamera">Main camera.</param>
    public CameraManager(Camera mainCamera)
    {
        MainCamera = new ValueObject<Camera>(this, false);
        MainCamera.Value = mainCamera;

        // The GUI camera starts empty and is assigned later through its value object.
        GUICamera = new ValueObject<Camera>(this, false);
    }

    /// <summary>
    /// Gets the main camera. This is a model.
    /// </summary>
    public IValueObject<Camera> MainCamera
    {
        get
        {
            return mainCamera;
        }
        protected set
        {
            mainCamera = value;
        }
    }

    /// <summary>
    /// Gets the GUI camera.
    /// </summary>
    public IValueObject<Camera> GUICamera
    {
        get
        {
            return guiCamera;
        }
        protected set
        {
            guiCamera = value;
        }
    }

    /// <summary>
    /// Gets point at which the center of camera is looking.
    /// </summary>
    /// <param name="rayOccludersMask">Mask of layers which may block the ray from camera.</param>
    /// <param name="point">Point at which the center of camera is looking.</param>
    /// <returns>A value indicating if such point may be calculated.</returns>
    public bool GetMainCameraLookAtPoint(LayerMask rayOccludersMask, out Vector3 point)
    {
        var camera = mainCamera.Value;

        // A far sentinel point is returned whenever there is no camera or the ray hits nothing, so
        // callers must check the return value.
        point = Vector3.one * Single.MaxValue;

        if (camera == null)
        {
            return false;
        }

        // Viewport coordinates (0.5, 0.5) are the centre of the camera view, independent of screen
        // resolution.
        Ray rayFromCamera = camera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0.0f));
        RaycastHit hitInfo;
        bool isHit = Physics.Raycast(rayFromCamera, out hitInfo, Single.PositiveInfinity, (int)rayOccludersMask);

        if (isHit)
        {
            point = hitInfo.point;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Gets point at which cursor is placed.
    /// </summary>
    /// <param name="rayOccludersMask">Mask of layers which may block the ray from camera.</param>
    /// <param name="point">Point at which the cursor is placed.</param>
    /// <returns>A value indicating if such point may be calculated.</returns>
    public bool GetMainCameraPointUnderCursor(LayerMask rayOccludersMask, out Vector3 point)
    {
        var camera = mainCamera.Value;

        point = Vector3.one * Single.MaxValue;

        if (camera == null)
        {
            return false;
        }

        // Input.mousePosition is in screen pixels, so ScreenPointToRay is used here rather than
        // the viewport conversion.
        Ray rayFromCamera = camera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hitInfo;
        bool isHit = Physics.Raycast(rayFromCamera, out hitInfo, Single.PositiveInfinity, (int)rayOccludersMask);

        if (isHit)
        {
            point = hitInfo.point;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Gets the ray from the main camera through the cursor.
    /// </summary>
    /// <param name="ray">Ray from the main camera through the cursor.</param>
    /// <returns>A value indicating if such ray may be calculated.</returns>
    public bool GetMainCameraRayUnderCursor(out Ray ray)
    {
        var camera = mainCamera.Value;

        ray = new Ray();

        if (camera == null)
        {
            return false;
        }

        ray = camera.ScreenPointToRay(Input.mousePosition);
        return true;
    }
}
