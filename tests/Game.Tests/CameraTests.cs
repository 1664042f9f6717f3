/*
 * Drives the camera rigs through the engine host by holding keys, moving the mouse and pressing
 * its buttons, then checks positions, angles and fields of view against ranges. Each test builds
 * its scene in a Load or Build callback, which sets a local that holds the rig. Every key press
 * here goes through Hold, so each press advances the game by its hold time plus half a second.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Camera: the RaycastCameraComponent rig driven by the keys Config maps, the mouse and its bounds;
/// the other rigs.
/// </summary>
public class CameraTests : GameTest
{
    private static readonly Vector3 Start = new Vector3(0f, 14f, -12f);

    /// <summary>
    /// Presses the key, runs the given seconds, releases it, then runs 0.5 s more, so later checks
    /// see the key already up.
    /// </summary>
    private static void Hold(KeyCode key, float seconds)
    {
        EngineHost.SetKey(key, true);
        EngineHost.Run(seconds);
        EngineHost.SetKey(key, false);
        EngineHost.Run(0.5f);
    }

    [Fact]
    public void HoldingWMovesTheRigForwardUnlessPaused()
    {
        RaycastCameraComponent rig = null;
        GuiKit.Load(() => rig = GuiKit.CameraRig(Start));

        Hold(KeyCode.W, 1f);
        // One second of W must add 3 to 6 to z, for example taking it from -12 to somewhere
        // between -9 and -6, with x and y unchanged to three decimals.
        Assert.InRange(rig.transform.position.z - Start.z, 3f, 6f);
        Assert.Equal(Start.x, rig.transform.position.x, 3);
        Assert.Equal(Start.y, rig.transform.position.y, 3);

        var position = rig.transform.position;
        // While paused, the same hold must leave the position exactly as it was.
        GameRoot.Instance.PauseGame();
        Hold(KeyCode.W, 1f);
        Assert.Equal(position, rig.transform.position);
    }

    [Fact]
    public void KeysStrafeTurnPitchZoomAndLift()
    {
        RaycastCameraComponent rig = null;
        GuiKit.Load(() => rig = GuiKit.CameraRig(Start));
        var position = rig.transform.position;

        // Each hold is measured from where the previous one left the rig: D must add over 1 to x,
        // X must add over 1 to y, and T must lower y while raising z.
        Hold(KeyCode.D, 0.5f);
        Assert.True(rig.transform.position.x > position.x + 1f);
        position = rig.transform.position;
        Hold(KeyCode.X, 0.5f);
        Assert.True(rig.transform.position.y > position.y + 1f);
        position = rig.transform.position;
        Hold(KeyCode.T, 0.5f);
        Assert.True(rig.transform.position.y < position.y && rig.transform.position.z > position.z);

        // Q must turn the yaw transform's forward toward negative x, and F must leave the pitch
        // angle between 0 and 39 degrees.
        Hold(KeyCode.Q, 0.5f);
        Assert.True(rig.cameraRotationTransform.forward.x < -0.1f);
        Hold(KeyCode.F, 0.5f);
        Assert.InRange(rig.cameraPitchTransform.localEulerAngles.x, 0f, 39f);
    }

    [Fact]
    public void TheMouseTurnsAtTheEdgeAndTheMiddleButtonDragsTheGround()
    {
        RaycastCameraComponent rig = null;
        GuiKit.Load(() => rig = GuiKit.CameraRig(Start));

        // The cursor rests 20 px inside the right edge for one step, then 2 px from it for a
        // second, and the yaw must end between 5 and 90 degrees.
        EngineHost.SetMousePosition(new Vector3(Screen.width - 20, 300f, 0f));
        EngineHost.Step(0.02f);
        EngineHost.SetMousePosition(new Vector3(Screen.width - 2, 300f, 0f));
        EngineHost.Run(1f);
        Assert.InRange(rig.cameraRotationTransform.localEulerAngles.y, 5f, 90f);

        var grip = new Vector3(400f, 300f, 0f);
        EngineHost.SetMousePosition(grip);
        EngineHost.Step(0.02f);
        Vector3 gripped, held;
        // The ground point under the cursor is read before the middle button goes down. After a
        // drag of 150 px right and 100 px down, the point under the cursor must stay within 0.05
        // of it.
        GameRoot.Instance.CameraManager.GetMainCameraPointUnderCursor(rig.obstaclesLayers, out gripped);
        EngineHost.SetMouseButton(2, true);
        EngineHost.Step(0.02f);
        EngineHost.SetMousePosition(grip + new Vector3(150f, -100f, 0f));
        EngineHost.Run(0.1f);
        GameRoot.Instance.CameraManager.GetMainCameraPointUnderCursor(rig.obstaclesLayers, out held);
        Assert.True((held - gripped).magnitude < 0.05f, held + " " + gripped);
    }

    /// <summary>
    /// Each case has its own edge. Kind 0 is a 20-unit cube centred on z 0, so the edge is z 10.
    /// Kind 1 is a sphere of radius 6, so the edge is z 6. Kind 2 adds an outside wall centred on z
    /// 6 and 2 deep, and its near face at z 5 stops the rig.
    /// </summary>
    [Theory]
    [InlineData(0, 10f)]
    [InlineData(1, 6f)]
    [InlineData(2, 5f)]
    public void BoundsStopTheRigAtTheirEdge(int kind, float edge)
    {
        var centre = new Vector3(0f, 14f, 0f);
        RaycastCameraComponent rig = null;
        GuiKit.Load(() =>
        {
            rig = GuiKit.CameraRig(centre);
            var bounds = new GameObject("Bounds");
            bounds.transform.position = centre;
            if (kind == 1)
            {
                rig.cameraBounds = bounds.AddComponent<SphereCameraBoundsComponent>();
                ((SphereCameraBoundsComponent)rig.cameraBounds).radius = 6f;
                return;
            }
            bounds.AddComponent<CubeCameraBoundsComponent>().size = new Vector3(20f, 20f, 20f);
            rig.cameraBounds = bounds.GetComponent<CubeCameraBoundsComponent>();
            if (kind == 2)
            {
                var wall = new GameObject("Wall").AddComponent<CubeCameraBoundsComponent>();
                wall.transform.parent = bounds.transform;
                wall.transform.position = new Vector3(0f, 14f, 6f);
                wall.size = new Vector3(20f, 20f, 2f);
                wall.outside = true;
                var cubes = new GameObject("Compound").AddComponent<CompoundCameraBoundsComponent>();
                // The compound holds the cube as its child, and the wall through the cube.
                bounds.transform.parent = cubes.transform;
                rig.cameraBounds = cubes;
            }
        });

        // One-second holds gave 3 to 6 units, so four seconds of W goes well past every edge, and
        // z must equal the edge.
        Hold(KeyCode.W, 4f);
        Assert.Equal(edge, rig.transform.position.z, 2);
        Assert.Equal(centre.y, rig.transform.position.y, 2);
    }

    [Fact]
    public void TheOtherRigsTurnZoomAndFly()
    {
        RotationalCamera rotational = null;
        PlaneCameraComponent plane = null;
        FlyCameraComponent fly = null;
        EngineHost.Build(() =>
        {
            rotational = Rig<RotationalCamera>();
            rotational.childCamera = rotational.GetComponentInChildren<Camera>();
            rotational.rotateSpeedRatio = 1f;
            plane = Rig<PlaneCameraComponent>();
            plane.childCamera = plane.GetComponentInChildren<Camera>();
            plane.rotateSpeedRatio = 1f;
            fly = new GameObject("Fly").AddComponent<FlyCameraComponent>();
        });
        EngineHost.Step(0.02f);

        Hold(KeyCode.D, 1f);
        Hold(KeyCode.Q, 0.5f);
        Hold(KeyCode.W, 0.5f);
        // After D, Q and W, both Rig-built rigs must have yawed 1 to 90 degrees and have a field
        // of view below 60. The fly rig was made at the origin and must be 4 to 6 units along z.
        Assert.InRange(rotational.transform.localEulerAngles.y, 1f, 90f);
        Assert.InRange(plane.transform.localEulerAngles.y, 1f, 90f);
        Assert.True(rotational.childCamera.fieldOfView < 60f && plane.childCamera.fieldOfView < 60f);
        Assert.InRange(fly.transform.position.z, 4f, 6f);
    }

    /// <summary>
    /// Builds a rig pitched 40 degrees, with an Animation holding one-second smoothPitch and
    /// smoothRotation clips and a child Camera that callers fetch with GetComponentInChildren.
    /// </summary>
    private static T Rig<T>() where T : Component
    {
        var rig = new GameObject(typeof(T).Name).AddComponent<T>();
        rig.transform.localEulerAngles = new Vector3(40f, 0f, 0f);
        var animation = rig.gameObject.AddComponent<Animation>();
        animation.AddClip(Kit.Clip("smoothPitch", 1f), "smoothPitch");
        animation.AddClip(Kit.Clip("smoothRotation", 1f), "smoothRotation");
        new GameObject("Camera").AddComponent<Camera>().transform.parent = rig.transform;
        return rig;
    }

    [Fact]
    public void TheRotationalRigTurnsLeftAndPitchesDown()
    {
        RotationalCamera rotational = null;
        EngineHost.Build(() =>
        {
            rotational = Rig<RotationalCamera>();
            rotational.childCamera = rotational.GetComponentInChildren<Camera>();
            rotational.rotateSpeedRatio = rotational.pitchSpeedRatio = 1f;
        });
        EngineHost.SetMousePosition(new Vector3(400f, 300f, 0f));
        EngineHost.Step(0.02f);

        Hold(KeyCode.A, 1f);
        // A must yaw left: the range 270 to 359 is -90 to -1 wrapped. S then raises the pitch from
        // Rig's 40 into 45 to 70.
        Assert.InRange(rotational.transform.localEulerAngles.y, 270f, 359f);
        Hold(KeyCode.S, 1f);
        Assert.InRange(rotational.transform.localEulerAngles.x, 45f, 70f);
    }

    [Fact]
    public void ThePlaneRigPitchesDownOnSAndTurnsLeftOnA()
    {
        PlaneCameraComponent plane = null;
        EngineHost.Build(() =>
        {
            plane = Rig<PlaneCameraComponent>();
            plane.childCamera = plane.GetComponentInChildren<Camera>();
            plane.rotateSpeedRatio = plane.pitchSpeedRatio = 1f;
        });
        EngineHost.Step(0.02f);

        Hold(KeyCode.S, 1f);
        // The pitch starts at Rig's 40, so S must add between 1 and 30 degrees.
        Assert.InRange(plane.transform.localEulerAngles.x, 41f, 70f);
        Hold(KeyCode.A, 1f);
        Assert.InRange(plane.transform.localEulerAngles.y, 270f, 359f);
    }
}
