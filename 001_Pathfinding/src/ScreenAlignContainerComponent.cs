/*
 * Pins the container to a viewport point of the GUI camera while keeping the container's own z.
 * The position is recomputed in Awake, Start and every Update, but only when the camera's aspect
 * ratio differs from the last one seen. Moving the camera or changing resolution at the same
 * aspect does not reposition the container.
 */
using System;
using UnityEngine;

public class ScreenAlignContainerComponent : ContainerComponent
{
    public Camera guiCamera;
    public Vector3 viewportPosition = Vector3.zero;

    public float CurrentAspectRatio { get; protected set; }

    protected override void OnAwake()
    {
        base.OnAwake();

        if (guiCamera == null)
            throw new NullReferenceException("guiCamera");

        UpdateControl();
    }

    protected override void OnStart()
    {
        base.OnStart();
        UpdateControl();
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        UpdateControl();
    }

    private void UpdateControl()
    {
        // CurrentAspectRatio starts at 0, so the first call positions the container unless the
        // camera's aspect is also 0.
        if (CurrentAspectRatio == guiCamera.aspect)
            return;

        CurrentAspectRatio = guiCamera.aspect;

        // Viewport coordinates run from (0,0) at the bottom-left to (1,1) at the top-right.
        // RelativePosition is then added as an offset.
        Vector3 pos = guiCamera.ViewportToWorldPoint(viewportPosition);

        pos.z = transform.position.z;

        SetRealPosition(pos + RelativePosition);
    }
}
