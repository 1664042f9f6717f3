/*
 * Drives a yaw-and-pitch camera rig each frame from keys, mouse movement at the screen edges, the
 * scroll wheel and the middle and right mouse buttons, then keeps the rig above the ground. Update
 * asks four helpers for a CameraTransformChange each (grab-drag or circling, yaw, pitch, and
 * plane, zoom and height movement), sums them, and drops the movement part while a point is
 * grabbed. It passes the position delta to ValidateCameraPosition and then writes yaw and pitch to
 * the two rig transforms. State carried between frames lives in fields: the yaw and pitch
 * accumulators, six SmoothSpeed ramps, the zoom spring with its recent wheel events, and the grab
 * and circling data. Awake builds the ramps, so it must run before Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class RaycastCameraComponent: MonoBehaviour 
{
    public Transform cameraRotationTransform;
    public Transform cameraPitchTransform;

    private float CurrentPitch
    {
        get;set;
    }

    private float CurrentRotation
    {
        get;set;
    }

    /// <summary>
    /// Radius of the sphere swept downward in ValidateCameraPosition; the camera is lifted to stay
    /// at least this far above the nearest hit without a rigidbody.
    /// </summary>
    public float outerRadius = 2.0f;
    /// <summary>
    /// The inner sphere radius is innerRadiusRatio*outerRadius; the defaults 0.5 and 2.0 give 1.0.
    /// This sphere is used for the hard overlap check.
    /// </summary>
    public float innerRadiusRatio = 0.5f;
    /// <summary>
    /// Smooth time passed to Mathf.SmoothDamp when the outer sphere lifts the camera.
    /// </summary>
    public float outerSmoothDumpTime = 0.25f;
    /// <summary>
    /// Width in pixels of the screen-edge band where mouse motion keeps the yaw or pitch
    /// accumulator growing.
    /// </summary>
    public int activePixels = 10;
    public float minPitch = -45.0f;
    /// <summary>
    /// Has no initializer, so it is 0 unless set in the inspector, which gives a pitch range of -45
    /// to 0.
    /// </summary>
    public float maxPitch;
    public float maxPitchSpeed = 45.0f;
	public float pitchAccumulatorRatio = 4.0f;
    /// <summary>
    /// Accumulator growth per second while a pitch key is held; at 0.9 the accumulator reaches its
    /// clamp of 1 after about 1.1 s.
    /// </summary>
    public float pitchByKeyAccumulationDelta = 0.9f;
	public float rotationAccumulatorRatio = 4.0f;
    public float maxRotationSpeed = 90.0f;
    public float rotateByKeyAccumulationDelta = 0.9f;
    public float maxMovementSpeed = 5.0f;



	/// <summary>
	/// A class and not a struct, so decrementing timeLeft through a local variable in the movement
	/// loop changes the object stored in the list.
	/// </summary>
	public class ScrollWheelsEvents
	{
		public float timeLeft;
		public float wheelScrolls;
	};
    public float movementPerScroll = 15.0f;
    /// <summary>
    /// With unit mass, stiffness 10 and damping 5 give a damping ratio of 5/(2*sqrt(10)), about
    /// 0.79, so the zoom spring overshoots a little before it settles.
    /// </summary>
    public float movementPerScrollSpringCoef = 10.0f;
    public float movementPerScrollDumpCoef = 5.0f;
    public float movementPerScrollOnKey = 1.0f;
	/// <summary>
	/// Seconds that each wheel event counts toward the average wheel speed.
	/// </summary>
	public float movementScrollSpeedTimeWindow = 0.5f;
    /// <summary>
    /// Maps the average wheel speed to a multiplier on each new wheel delta. The default rises
    /// linearly from 0.1 at speed 0 to 3 at speed 2, so fast scrolling moves further per notch.
    /// </summary>
    public AnimationCurve scrollWheelRatioFromScrollWheelSpeed = AnimationCurve.Linear(0,0.1f,2,3);
	private List<ScrollWheelsEvents> movementScrollWheelEventsAtTime = new List<ScrollWheelsEvents>();
	

    public float mouseCirclingVerticalAngleChange = 5.0f;
    public float mouseCirclingHorizontalAngleChange = 5.0f;
    /// <summary>
    /// Seconds over which circling moves the camera from where it was onto the orbit.
    /// </summary>
    public float mouseCirclingToPivotMoveTime = 0.1f;
    /// <summary>
    /// Handed to the SmoothSpeed ramps; Awake rejects an empty array.
    /// </summary>
    public float[] movementSpeedUpAccelerations;
    public float[] movementSpeedDownAccelerations;

    public float maxHeightSpeed = 5.0f;
    public float[] heightSpeedUpAccelerations;
    public float[] heightSpeedDownAccelerations;

    /// <summary>
    /// Signed ramp in [-1,1] that scales maxRotationSpeed; it persists across frames and is zeroed
    /// by the reset rules in GetRotationTransformChange.
    /// </summary>
    private float rotationDeltaAccumulator = 0.0f;
    private float pitchDeltaAccumulator = 0.0f;


    public LayerMask obstaclesLayers;
    public ICameraBoundsComponent cameraBounds;

    private float StartPositionY
    {
        get;
        set;
    }
    private SmoothSpeed ForwardSpeed
    {
        get;
        set;
    }
    private SmoothSpeed BackwardSpeed
    {
        get;
        set;
    }
    private SmoothSpeed RightSpeed
    {
        get;
        set;
    }

    private SmoothSpeed LeftSpeed
    {
        get;
        set;
    }

    private SmoothSpeed UpSpeed
    {
        get;
        set;
    }
    private SmoothSpeed DownSpeed
    {
        get;
        set;
    }
    /// <summary>
    /// By default the ground sweep starts 100 units above the camera and covers 100-(-100)=200
    /// units. Finite top or bottom values from the bounds replace these.
    /// </summary>
    public float fallbackRaycastYStartDelta = 100.0f;
    public float fallbackRaycastYEndDelta = -100.0f;

    private float TargetScrollValue
    {
        get;set;
    }
    private float CurrentScrollValue
    {
        get;set;
    }
    private float ScrollValueSpeed
    {
        get;set;
    }
    /// <summary>
    /// SmoothDamp velocity state, kept between frames so the lift eases in and out.
    /// </summary>
    private float collisionHeightDumpVelocity;

    private Camera Camera
    {
        get;set;
    }
    /// <summary>
    /// Rejects missing rig transforms and empty movement acceleration arrays before any ramp is
    /// built.
    /// </summary>
    void Awake () 
    {
        if(cameraRotationTransform == null)
        {
            throw new System.NullReferenceException("cameraRotationTransform");
        }
        if(cameraPitchTransform == null)
        {
            throw new System.NullReferenceException("cameraPitchTransform");
        }
        if(movementSpeedUpAccelerations.Length < 1)
        {
            throw new System.ArgumentOutOfRangeException("movementSpeedUpAccelerations",movementSpeedUpAccelerations.Length, "movementSpeedUpAccelerations must be greater than 0");
        }
        if(movementSpeedDownAccelerations.Length < 1)
        {
            throw new System.ArgumentOutOfRangeException("movementSpeedDownAccelerations",movementSpeedDownAccelerations.Length, "movementSpeedDownAccelerations must be greater than 0");
        }


        if(cameraBounds == null || !cameraBounds.IsBoundsComponentAvailable())
        {
            Debug.LogWarning("No camera bounds selected for this camera or cameraBounds is not Active or not enabled! Camera can fly everywhere.");
        }
        // Each direction gets its own ramp. Forward and backward can both be nonzero while one
        // decays and the other rises, and they cancel in the shift.
        ForwardSpeed = new SmoothSpeed(movementSpeedUpAccelerations, 1, movementSpeedDownAccelerations, 0);
        BackwardSpeed = new SmoothSpeed(movementSpeedUpAccelerations, 1, movementSpeedDownAccelerations, 0);
        RightSpeed = new SmoothSpeed(movementSpeedUpAccelerations, 1, movementSpeedDownAccelerations, 0);
        LeftSpeed = new SmoothSpeed(movementSpeedUpAccelerations, 1, movementSpeedDownAccelerations, 0); 
        UpSpeed = new SmoothSpeed(heightSpeedUpAccelerations, 1, heightSpeedDownAccelerations, 0); 
        DownSpeed = new SmoothSpeed(heightSpeedUpAccelerations, 1, heightSpeedDownAccelerations, 0); 
    }

    void Start () 
    {
        StartPositionY = transform.position.y;
        CurrentRotation = cameraRotationTransform.localEulerAngles.y;
        // Pitch is stored with the opposite sign to localEulerAngles.x, matching the write in
        // Update, which uses -Vector3.right*CurrentPitch.
        CurrentPitch = Mathf.Clamp(-cameraPitchTransform.localEulerAngles.x,minPitch,maxPitch);
    }
    void Update()
    {

        // Time.deltaTime is zero when the time scale is zero, so the camera freezes while paused.
        // Otherwise the unscaled delta drives every step.
        if(Time.deltaTime == 0) 
        {
            return;
        }
        float dTime = Time.unscaledDeltaTime;
        // The nested if has no braces, so only a non-null main camera is checked: one parented
        // elsewhere stops the update, while a null camera lets it continue.
        var camera = GameRoot.Instance.CameraManager.MainCamera .Value;
        if(camera != null)
        if(camera.transform.parent != cameraPitchTransform)
        {
            return;
        }
        // All four helpers run every frame, even when the movement part is discarded, so the
        // ramps, the zoom spring and the accumulators keep advancing or decaying during a grab.
        CameraTransformChange dragAndCirclingCameraTransformChange =
            GetDragAndCirclingCameraChange(dTime);
        CameraTransformChange rotationTransformChange = GetRotationTransformChange(dTime);
        CameraTransformChange pitchTransformChange = GetPitchTransformChange(dTime);
        CameraTransformChange movementCameraTransformChange = 
            GetMovementCameraTransformChange(dTime);
        CameraTransformChange cameraTransformChange =
            dragAndCirclingCameraTransformChange+rotationTransformChange
            + pitchTransformChange;

        // While a point is grabbed, key and zoom movement are dropped so they don't fight the
        // drag; rotation and pitch still apply.
        if(!IsCameraLockPoint)
        {
            cameraTransformChange += movementCameraTransformChange;
        }


        // Position is applied before rotation, so every helper this frame worked from the previous
        // frame's yaw and pitch.
        ValidateCameraPosition(cameraTransformChange.positionDelta,dTime);
        CurrentRotation += cameraTransformChange.rotationDelta;
        cameraRotationTransform.localRotation = Quaternion.Euler(
            Vector3.up*CurrentRotation);
        // Clamped again because the circling and pitch deltas can each stay in range but exceed it
        // when added together.
        CurrentPitch = Mathf.Clamp(CurrentPitch + cameraTransformChange.pitchDelta,minPitch,maxPitch);
        cameraPitchTransform.localRotation = Quaternion.Euler(-Vector3.right*CurrentPitch);
    }

	/// <summary>
	/// Per-frame request for yaw, pitch and world position change. The default value is all zeros,
	/// and + adds the fields one by one, so the helpers' results can simply be summed.
	/// </summary>
	public struct CameraTransformChange
	{
		public float pitchDelta;
		public float rotationDelta;
		public Vector3 positionDelta;
		public static CameraTransformChange operator +(CameraTransformChange x,CameraTransformChange y)
		{
			return new CameraTransformChange()
			{
				pitchDelta = x.pitchDelta + y.pitchDelta,
				rotationDelta = x.rotationDelta + y.rotationDelta,
				positionDelta = x.positionDelta + y.positionDelta,
			};
		}
	}
    /// <summary>
    /// Builds a yaw speed from a ramp that rotate keys grow steadily, or that mouse X grows only
    /// while the cursor presses against the left or right screen edge. With a key held, 0.9 per
    /// second and dTime 0.02, the accumulator gains 0.018 a frame, reaches 1 after about 1.1 s, and
    /// then yields 90*0.02=1.8 degrees a frame.
    /// </summary>
    private CameraTransformChange GetRotationTransformChange(float dTime)
    {
        CameraTransformChange result = new CameraTransformChange();
        Vector3 mousePosition = Input.mousePosition;
        bool isRotationAccumulatorReset = false;
        float accumulatorDelta = 0.0f;
        if(GameRoot.Instance.ControlsManager.IsRotateLeftPressed())
        {
            accumulatorDelta -= rotateByKeyAccumulationDelta;
        }
        if(GameRoot.Instance.ControlsManager.IsRotateRightPressed())
        {
            accumulatorDelta += rotateByKeyAccumulationDelta;
        }

        // Keys take priority over the mouse. Holding both rotate keys cancels to zero and falls
        // through to mouse handling.
        if(accumulatorDelta == 0)
        {
         
            accumulatorDelta = Input.GetAxis("Mouse X")*rotationAccumulatorRatio;

            bool isMouseOnScreenBorder = false; 
            // At the right edge the ramp survives only while both the new input and the stored
            // value point rightward; the left edge below mirrors this.
            if(mousePosition.x > Screen.width - activePixels)
            {
                isMouseOnScreenBorder = true;
                if(accumulatorDelta < 0 || rotationDeltaAccumulator < 0)
                {
                    isRotationAccumulatorReset = true;

                }
            }
            if(mousePosition.x < activePixels)
            {
                isMouseOnScreenBorder = true;
                if(accumulatorDelta > 0 || rotationDeltaAccumulator > 0)
                {
                    isRotationAccumulatorReset = true;
                }
            }
            // Away from both edges the ramp always resets, so the mouse only rotates while it
            // pushes against an edge.
            if(isMouseOnScreenBorder == false)
            {
                isRotationAccumulatorReset = true;
            }

        }
        // A reversal of direction against the stored value drops the ramp to zero instead of
        // winding it down.
        if(accumulatorDelta *rotationDeltaAccumulator< 0)
        {
            isRotationAccumulatorReset = true;
        }
        rotationDeltaAccumulator += accumulatorDelta*dTime;
        // The reset comes after the add, so a flagged frame ends at exactly zero and does not
        // carry this frame's input.
        if(isRotationAccumulatorReset)
        {
            rotationDeltaAccumulator = 0.0f;
        }

        rotationDeltaAccumulator = Mathf.Clamp(rotationDeltaAccumulator,-1.0f,1.0f);

        result.rotationDelta = dTime*maxRotationSpeed*rotationDeltaAccumulator;
        return result;
    }

    private CameraTransformChange GetPitchTransformChange(float dTime)
    {
        CameraTransformChange result = new CameraTransformChange();

        Vector3 mousePosition = Input.mousePosition;
        bool isPitchAccumulatorReset = false;
        float accumulatorDelta = 0.0f;
        if(GameRoot.Instance.ControlsManager.IsPitchUpPressed())
        {
            accumulatorDelta += pitchByKeyAccumulationDelta;
        }
        if(GameRoot.Instance.ControlsManager.IsPitchDownPressed())
        {
            accumulatorDelta += -pitchByKeyAccumulationDelta;
        }

        // Same scheme as yaw, using mouse Y and the top and bottom edges; the up key adds and the
        // down key subtracts.
        if(accumulatorDelta == 0)
        {

            accumulatorDelta = Input.GetAxis("Mouse Y")*pitchAccumulatorRatio;

            bool isMouseOnScreenBorder = false; 
            if(mousePosition.y > Screen.height - activePixels)
            {
                isMouseOnScreenBorder = true;
                if(accumulatorDelta < 0 || pitchDeltaAccumulator < 0)
                {
                    isPitchAccumulatorReset = true;

                }
            }
            if(mousePosition.y < activePixels)
            {
                isMouseOnScreenBorder = true;
                if(accumulatorDelta > 0 || pitchDeltaAccumulator > 0)
                {
                    isPitchAccumulatorReset = true;
                }
            }
            if(isMouseOnScreenBorder == false)
            {
                isPitchAccumulatorReset = true;
            }

        }
        if(accumulatorDelta *pitchDeltaAccumulator< 0)
        {
            isPitchAccumulatorReset = true;
        }
        pitchDeltaAccumulator += accumulatorDelta*dTime;
        if(isPitchAccumulatorReset)
        {
            pitchDeltaAccumulator = 0.0f;
        }

        pitchDeltaAccumulator = Mathf.Clamp(pitchDeltaAccumulator,-1.0f,1.0f);

        // Returns only the part of the step that stays in range. For example, at pitch -44 a step
        // of -3 gives a delta of -1 when minPitch is -45.
        result.pitchDelta = Mathf.Clamp(CurrentPitch + (dTime*maxPitchSpeed*pitchDeltaAccumulator),minPitch,maxPitch) - CurrentPitch;
        return result;
    }
    /// <summary>
    /// Adds four planar key ramps along the yaw transform's axes, a spring-smoothed zoom along the
    /// pitch transform's forward axis, and two vertical ramps along world Y.
    /// </summary>
    private CameraTransformChange GetMovementCameraTransformChange(float dTime)
    {
        CameraTransformChange result = new CameraTransformChange();

        if(GameRoot.Instance.ControlsManager.IsForwardOnPlanePressed())
        {
            // ResetAccelerations is called only when the ramp sits at its minimum, so pressing
            // again while it is still slowing down does not reset it.
            if(ForwardSpeed.CurrentSpeed == ForwardSpeed.MinSpeed)
            {
                ForwardSpeed.ResetAccelerations();
            }
            ForwardSpeed.Update(dTime,SmoothSpeed.UpdateMode.Acceleration);
        }
        else
        {
            ForwardSpeed.Update(dTime,SmoothSpeed.UpdateMode.Deacceleration);
        }
        float forwardDelta = ForwardSpeed.CurrentSpeed*dTime*maxMovementSpeed;
        if(GameRoot.Instance.ControlsManager.IsBackwardOnPlanePressed())
        {
            if(BackwardSpeed.CurrentSpeed == BackwardSpeed.MinSpeed)
            {
                BackwardSpeed.ResetAccelerations();
            }
            BackwardSpeed.Update(dTime,SmoothSpeed.UpdateMode.Acceleration);
        }
        else
        {
            BackwardSpeed.Update(dTime,SmoothSpeed.UpdateMode.Deacceleration);
        }
        float backwardDelta = BackwardSpeed.CurrentSpeed*dTime*maxMovementSpeed;
        if(GameRoot.Instance.ControlsManager.IsStrafeLeftPressed())
        {
            if(LeftSpeed.CurrentSpeed == LeftSpeed.MinSpeed)
            {
                LeftSpeed.ResetAccelerations();
            }
            LeftSpeed.Update(dTime,SmoothSpeed.UpdateMode.Acceleration);
        }
        else
        {
            LeftSpeed.Update(dTime,SmoothSpeed.UpdateMode.Deacceleration);
        }
        float leftDelta = LeftSpeed.CurrentSpeed*dTime*maxMovementSpeed;
        if(GameRoot.Instance.ControlsManager.IsStrafeRightPressed())
        {
            if(RightSpeed.CurrentSpeed == RightSpeed.MinSpeed)
            {
                RightSpeed.ResetAccelerations();
            }
            RightSpeed.Update(dTime,SmoothSpeed.UpdateMode.Acceleration);
        }
        else
        {
            RightSpeed.Update(dTime,SmoothSpeed.UpdateMode.Deacceleration);
        }
        float rightDelta = RightSpeed.CurrentSpeed*dTime*maxMovementSpeed;
        Vector3 cameraForwardVector = cameraRotationTransform.forward;
        Vector3 cameraRightVector = cameraRotationTransform.right;
        // Opposite directions are subtracted, and the axes come from the yaw transform, not the
        // pitch transform.
        Vector3 shift = (rightDelta-leftDelta)*cameraRightVector + (forwardDelta-backwardDelta)*cameraForwardVector;
		//simulate and smooth movement	
		float movementScrollWheelEventsSum = 0f;
		// Iterates backward so that RemoveAt never shifts an entry that has not been visited yet.
		for(int i = movementScrollWheelEventsAtTime.Count-1;i>=0;i--)
		{
			var movementWheelEvent = movementScrollWheelEventsAtTime[i];
			movementWheelEvent.timeLeft -= dTime;
			if(movementWheelEvent.timeLeft <= 0.0f)
			{
				movementScrollWheelEventsAtTime.RemoveAt(i);
				continue;
			}else
			{
				movementScrollWheelEventsSum += movementWheelEvent.wheelScrolls;
			}
		}
		// Wheel sum per second over the window. For example, 1.0 of scroll within 0.5 s gives a
		// speed of 2, which the default curve turns into a ratio of 3.
		float movementScrollWheelEventsAverageSpeed = 
			movementScrollWheelEventsSum/movementScrollSpeedTimeWindow;
		float mouseScroll = Input.GetAxis("Mouse ScrollWheel");

        if(mouseScroll!= 0)
		{
			// The ratio is taken from earlier events only; this event joins the list afterward and
			// affects later ones.
			TargetScrollValue += mouseScroll*
				scrollWheelRatioFromScrollWheelSpeed.Evaluate(Mathf.Abs(movementScrollWheelEventsAverageSpeed));
			movementScrollWheelEventsAtTime.Add(new ScrollWheelsEvents()
			{
				timeLeft = movementScrollSpeedTimeWindow,
				wheelScrolls = mouseScroll,
			});
		}
        // These keys push the zoom target, while plane movement uses the separate OnPlane checks
        // above.
        if(GameRoot.Instance.ControlsManager.IsForwardPressed())
        {
			TargetScrollValue += movementPerScrollOnKey*dTime;
        }
        if(GameRoot.Instance.ControlsManager.IsBackwardPressed())
        {
            TargetScrollValue -= movementPerScrollOnKey*dTime;
        }


        // smooth method broken down
        float deltaTimeMax = 0.1f;

        // Spring substeps are at most 0.1 s. For dTime 0.25 the loop steps 0.1, then 0.1, then
        // 0.05 (0.1 plus the remaining -0.05), and stops once the remainder is no longer positive.
        float deltaTime = dTime;
        do
        {
            deltaTime -= deltaTimeMax;
         
            float smoothDeltaTime = (deltaTime > 0) ? deltaTimeMax : deltaTimeMax + deltaTime;

            float mass = 1;
            float force = movementPerScrollSpringCoef;
            float damping = movementPerScrollDumpCoef;

            float forceProportionalToCurrentValue = force*
                (TargetScrollValue - CurrentScrollValue);
            float dumperProportionalToCurrentSpeed = -damping*ScrollValueSpeed;
            // Velocity is updated before the value with mass 1, so the value advances with the new
            // speed.
            ScrollValueSpeed += (forceProportionalToCurrentValue +dumperProportionalToCurrentSpeed)*smoothDeltaTime/mass;

            CurrentScrollValue +=  ScrollValueSpeed*smoothDeltaTime;
        }
        while (deltaTime > 0);

        // The camera moves by the spring's velocity, not its value, so total travel comes to about
        // movementPerScroll times the change toward the target. Because it follows the pitch
        // transform's forward axis, zoom also changes height.
        Vector3 zoomVector = cameraPitchTransform.forward*ScrollValueSpeed*dTime*movementPerScroll;
        shift += zoomVector;
        if(GameRoot.Instance.ControlsManager.IsLevelUpPressed())
        {
            if(UpSpeed.CurrentSpeed == UpSpeed.MinSpeed)
            {
                UpSpeed.ResetAccelerations();
            }
            UpSpeed.Update(dTime,SmoothSpeed.UpdateMode.Acceleration);
        }
        else
        {
            UpSpeed.Update(dTime,SmoothSpeed.UpdateMode.Deacceleration);
        }
        float upDelta = UpSpeed.CurrentSpeed*dTime*maxHeightSpeed;
        if(GameRoot.Instance.ControlsManager.IsLevelDownPressed())
        {
            if(DownSpeed.CurrentSpeed == DownSpeed.MinSpeed)
            {
                DownSpeed.ResetAccelerations();
            }
			DownSpeed.Update(dTime,SmoothSpeed.UpdateMode.Acceleration);
        }
        else
        {
            DownSpeed.Update(dTime,SmoothSpeed.UpdateMode.Deacceleration);
        }
        float downDelta = DownSpeed.CurrentSpeed*dTime*maxHeightSpeed;
        // Height ramps add straight to world Y, independent of the rig's rotation.
        shift.y += upDelta - downDelta;

        result.positionDelta = shift;
        return result;
    }
    /// <summary>
    /// Grab and circling state, set by GetDragAndCirclingCameraChange and kept across frames until
    /// the middle button is released.
    /// </summary>
    private bool IsCameraDragVertical{get;set;}
    private bool IsCameraCircling{get;set;}
    private bool IsCameraLockPoint{get;set;}
    private Vector3 CameraLockWorldPoint{get;set;}
    private float CameraLockDistanceFromWorldPoint{get;set;}
    private float CurrentFocusToPivotTime{get;set;}
    private Vector3 FocusBaseCameraPosition{get;set;}

    /// <summary>
    /// Handles the middle-button grab, which moves the camera so the grabbed world point stays
    /// under the cursor. With the right button also held, it orbits around that point at a fixed
    /// distance instead.
    /// </summary>
    private CameraTransformChange GetDragAndCirclingCameraChange(float dTime)
    {

        var result = new CameraTransformChange();
        if(Input.GetMouseButton(2))
        {
            if(Input.GetMouseButtonDown(2))
            {
                Vector3 mainCameraPointUnderCursor;
                // A grab starts only when the cursor is off the GUI and the camera manager finds a
                // point on obstaclesLayers. Otherwise the lock is cleared for this press.
                if(
                    !GameRoot.Instance.IsOnGUI &&
                    GameRoot.Instance.CameraManager.GetMainCameraPointUnderCursor(
                        obstaclesLayers/*layers*/,out mainCameraPointUnderCursor))
                {
                    CameraLockWorldPoint = mainCameraPointUnderCursor;
                    CurrentFocusToPivotTime = 0;
                    FocusBaseCameraPosition = transform.position;

                    CameraLockDistanceFromWorldPoint = (CameraLockWorldPoint-transform.position).magnitude;
                    
                    // A point above the camera selects vertical drag, which solves for height and
                    // sideways offset instead of sliding on a horizontal plane.
                    IsCameraDragVertical = (CameraLockWorldPoint-transform.position).y >0;
                    IsCameraLockPoint = true;

                }
                else
                {
                    IsCameraLockPoint = false;

                }
            }
            IsCameraCircling = IsCameraLockPoint && Input.GetMouseButton(1);
            // Pressing the right button restarts the orbit from the current position, re-measuring
            // the distance and resetting the blend timer.
            if(IsCameraCircling && Input.GetMouseButtonDown(1))
            {
                CameraLockDistanceFromWorldPoint = (CameraLockWorldPoint-transform.position).magnitude;
                CurrentFocusToPivotTime = 0;
                FocusBaseCameraPosition = transform.position;
            }
        }
        else{
            // Releasing the middle button ends both grab and circling.
            IsCameraLockPoint = false;
            IsCameraCircling = false;
        }

        if(IsCameraLockPoint && !IsCameraCircling)
        {

            Ray mainCameraPositionUnderCursorRay;
            GameRoot.Instance.CameraManager.GetMainCameraRayUnderCursor(
                out mainCameraPositionUnderCursorRay);
            // Offset from the cursor ray's origin to the grabbed point; the shift below is what
            // makes the ray pass through that point.
            Vector3 deltaCameraLockPointToCursor = CameraLockWorldPoint - mainCameraPositionUnderCursorRay.origin;

            Vector3 shift = new Vector3(0,0,0);
            if(!IsCameraDragVertical)
            {
                // Intersects the cursor ray with the horizontal plane at the grabbed point's
                // height; a ray parallel to it (ncos 0) gives no shift.
                float ncos = Vector3.Dot(mainCameraPositionUnderCursorRay.direction,Vector3.up);
                if(ncos != 0)
                {
                    // Ray length to that plane. For example, camera at y 10, point at y 0 and
                    // direction y -0.5 give -10/-0.5=20; a negative length means the plane is
                    // behind the ray.
                    float param = deltaCameraLockPointToCursor.y / ncos;
                    if(param > 0)
                    {
                        Vector3 moveToMainCameraPositionUnderCursorRay = mainCameraPositionUnderCursorRay.direction*param;
                        // Offset from where the ray meets the plane to the grabbed point; adding
                        // it to the camera puts the point back under the cursor.
                        shift = deltaCameraLockPointToCursor - moveToMainCameraPositionUnderCursorRay;

                    }
                }
            }
            else
            {
                float hOpposite = deltaCameraLockPointToCursor.y; 
                float hAdjacent = Vector3.Scale(new Vector3(1,0,1),deltaCameraLockPointToCursor).magnitude;
                float ncos = mainCameraPositionUnderCursorRay.direction.y;
                // Treats the ray direction as unit length, so nsin is its horizontal length.
                float nsin = Mathf.Sqrt(1-ncos*ncos);
                if(nsin != 0)
                {
                    // Scales the ray to the grabbed point's horizontal distance; shift.y then
                    // makes the height the ray reaches there equal the point's height.
                    float param = hAdjacent / nsin;
                    float hOppositeNew = ncos*param;
                    float verticalShiftParam = hOppositeNew - hOpposite;
                    shift.y = - verticalShiftParam;

                    // W is 0 so only rotation applies and no translation, expressing both vectors
                    // in the yaw frame.
                    Vector3 deltaCameraLockPointToCursorInCamera = 
                        cameraRotationTransform.worldToLocalMatrix*new Vector4(deltaCameraLockPointToCursor.x,
                            deltaCameraLockPointToCursor.y,deltaCameraLockPointToCursor.z,0);
                    Vector3 mainCameraPositionUnderCursorRayShiftInCamera = 
                        cameraRotationTransform.worldToLocalMatrix*new Vector4(mainCameraPositionUnderCursorRay.direction.x,
                            mainCameraPositionUnderCursorRay.direction.y,mainCameraPositionUnderCursorRay.direction.z,0);
                    float aX = deltaCameraLockPointToCursorInCamera.x;
                    float aZ = deltaCameraLockPointToCursorInCamera.z;
                    float bX = mainCameraPositionUnderCursorRayShiftInCamera.x;
                    float bZ = mainCameraPositionUnderCursorRayShiftInCamera.z;
                    // Scales the ray to the grabbed point's local depth; the difference in lateral
                    // x at that depth becomes a sideways move along the yaw frame's x axis.
                    float param2 = aZ/bZ;
                    float hHorisontalNew = bX*param2;
                    float horizontalShift = hHorisontalNew - aX;
                    Vector3 shiftInCamera = cameraRotationTransform.localToWorldMatrix*new Vector4(-horizontalShift,0,0,0);
                    shift += shiftInCamera;

                }

            }
          
            result.positionDelta = shift;




        }

        // The cursor is locked on every frame spent circling and released on all others.
        Screen.lockCursor = IsCameraCircling;
        if(IsCameraCircling)
        {
            float xAxis = Input.GetAxis("Mouse X");
            float yAxis = Input.GetAxis("Mouse Y");
            float yawAngleDelta = xAxis*mouseCirclingHorizontalAngleChange;
            float pitchAngleDelta = yAxis*mouseCirclingVerticalAngleChange;
            float desiredYawAngle = MathUtils.AngleNormalized(CurrentRotation+yawAngleDelta);
            // The yaw change is taken relative to CurrentRotation, because Update adds it rather
            // than assigning it.
            result.rotationDelta = desiredYawAngle - CurrentRotation;
            float desiredPitch = Mathf.Clamp(CurrentPitch+pitchAngleDelta,minPitch,maxPitch);
            result.pitchDelta = desiredPitch- CurrentPitch;
            // The orbit spot lies CameraLockDistanceFromWorldPoint back from the grabbed point
            // along the desired view direction, so the camera faces that point.
            Vector3 desiredCameraPoint = 
                CameraLockWorldPoint +
                (-(Quaternion.AngleAxis(desiredYawAngle,Vector3.up)*
                 Quaternion.AngleAxis(desiredPitch,-Vector3.right)*Vector3.forward)*CameraLockDistanceFromWorldPoint);
            CurrentFocusToPivotTime +=   dTime;
            // A move time of zero jumps straight onto the orbit; otherwise progress grows linearly
            // to 1 over mouseCirclingToPivotMoveTime.
            float desiredFocusToPivotProgress = mouseCirclingToPivotMoveTime == 0 ? 1 : Mathf.Clamp01(CurrentFocusToPivotTime/mouseCirclingToPivotMoveTime);
            // Expressed as a delta from the current position because Update treats every
            // positionDelta as relative.
            result.positionDelta = Vector3.Slerp(FocusBaseCameraPosition,desiredCameraPoint,desiredFocusToPivotProgress) - transform.position;

        }

        return result;
    }


    /// <summary>
    /// Applies the requested shift, through the bounds component when one is available, then lifts
    /// the camera above the ground found by a downward sphere sweep. The lift is smoothed for the
    /// outer sphere and snapped for the inner one. The ground is sampled at the old x and z, while
    /// the new x and z come from the desired position unchanged.
    /// </summary>
    private void ValidateCameraPosition(Vector3 shift,float dTime)
    {
        Vector3 moveTargetPosition = transform.position;
        Vector3 desiredCameraPosition = Vector3.zero;
        if(cameraBounds != null && cameraBounds.IsBoundsComponentAvailable())
        {
            desiredCameraPosition = cameraBounds.GetProperPosition(moveTargetPosition,shift);
        }
        else
        {
            desiredCameraPosition = moveTargetPosition + shift;
        }

        Vector3 raycastFrom = moveTargetPosition + Vector3.up*fallbackRaycastYStartDelta;
        float   raycastDistance = fallbackRaycastYStartDelta - fallbackRaycastYEndDelta;

        // Finite top or bottom limits at the current point replace the fallback sweep start and
        // length.
        if(cameraBounds != null && cameraBounds.IsBoundsComponentAvailable())
        {
            float topAtPoint = cameraBounds.GetTopAtPoint(moveTargetPosition).y;
            float bottomAtPoint = cameraBounds.GetBottomAtPoint(moveTargetPosition).y;
            if(!float.IsPositiveInfinity(topAtPoint))
            {
                raycastFrom.y = topAtPoint;
                
            }
            if(!float.IsNegativeInfinity(bottomAtPoint))
            {
                raycastDistance = raycastFrom.y - bottomAtPoint;
            }
        }
        RaycastHit raycastHit = new RaycastHit();
        RaycastHit[] raycastHits = Physics.SphereCastAll(raycastFrom,outerRadius,
            Vector3.down,raycastDistance,
            obstaclesLayers);
        // Sorted nearest first so the loop below takes the closest qualifying hit.
        System.Array.Sort(raycastHits, (a, b) => a.distance.CompareTo(b.distance));
        bool hitWithoutRigidBodyFound = false;
        // Hits on objects with a rigidbody are skipped; only the first hit without one counts as
        // ground.
        for(int i = 0; i < raycastHits.Length;i++)
        {
            //we process only landscape
            if(raycastHits[i].rigidbody == null)
            {
                raycastHit = raycastHits[i];
                hitWithoutRigidBodyFound = true;
                break;
            }

        }
        bool isMoving = false;
        if(hitWithoutRigidBodyFound)
        {

            // For example, a hit at y 5 with radius 2 and a desired y of 6 raises the target to 7.
            if(desiredCameraPosition.y - outerRadius < raycastHit.point.y)
            {
                desiredCameraPosition.y = raycastHit.point.y + outerRadius;
                isMoving = true;

            }
        }

        if(isMoving)
        {
            // Upward corrections ease through SmoothDamp, while any other height change is applied
            // at once.
            moveTargetPosition.y = Mathf.SmoothDamp(moveTargetPosition.y,
                desiredCameraPosition.y,ref collisionHeightDumpVelocity,outerSmoothDumpTime);

        }
        else
        {
            moveTargetPosition.y = desiredCameraPosition.y;
         
        }

        // When the inner sphere at the new height overlaps obstacles, the height snaps
        // immediately, with no rigidbody filter and no smoothing.
        bool isCollidingWith = PhysicsUtils.CheckSphereFix(moveTargetPosition,
            innerRadiusRatio*outerRadius,obstaclesLayers);
        if(isCollidingWith)
        {
            RaycastHit bestRaycast;
            bool raycastFound = false;
            raycastFound = Physics.SphereCast(raycastFrom,
                outerRadius*innerRadiusRatio,
                Vector3.down,
                out bestRaycast,
                raycastDistance,
                obstaclesLayers);
            if(raycastFound)
            {
                moveTargetPosition.y = bestRaycast.point.y + outerRadius*innerRadiusRatio;
            }
        }
        moveTargetPosition.x = desiredCameraPosition.x;
        moveTargetPosition.z = desiredCameraPosition.z;

        transform.position = moveTargetPosition;
    }
}
