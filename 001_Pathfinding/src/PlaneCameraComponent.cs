/*
 * Drives a camera rig from keyboard and mouse. Each Update turns the rig's yaw and pitch through
 * clamped, time-integrated accumulators, then eases the child camera's field of view toward a
 * target set by keys and the scroll wheel. Holding Left Shift instead rotates only the child
 * camera. Start must run first: it fetches the two legacy animation states that Update drives and
 * seeds the target FOV from the camera.
 */
using UnityEngine;

public class PlaneCameraComponent : MonoBehaviour {
	//======================================================================
	// Contants
	//======================================================================
	public int activePixels = 10;
	
	public float maxPitch = 70.0f;
	public float minPitch = 10.0f;
	public float pitchAccumulatorRatio = 4.0f;
	public float maxPitchSpeed = 30.0f;
	/// <summary>
	/// Accumulator rate per second while a pitch key is held; at 0.9 the accumulator takes about
	/// 1.1 seconds to reach full strength 1.
	/// </summary>
	public float pitchByKeyAccumulationDelta = 0.9f;
	
	public float rotationAccumulatorRatio = 4.0f;
	public float maxRotateSpeed = 30.0f;
	public float rotateByKeyAccumulationDelta = 0.9f;
	
	public float maxFov = 120.0f;
	public float minFov = 20.0f;
	public float fovPerWheelScroll = 30.0f;
	
	public float onkeyScrollWheelPerSecond = 90f;
	/// <summary>
	/// Gain on the gap between target and current FOV; it sets both how fast zoom speed builds and
	/// its cap.
	/// </summary>
	public float zoomSpeedRatio = 2.0f;
	
	/// <summary>
	/// Pitch speed in degrees per second is maxPitchSpeed times this times the accumulator;
	/// rotateSpeedRatio plays the same role for yaw.
	/// </summary>
	public float pitchSpeedRatio;
	public float rotateSpeedRatio;
	//======================================================================
	// Variable
	//======================================================================
	public Camera childCamera;
	
	/// <summary>
	/// Update only sets these states' playback direction, and parks them at mid time when input
	/// stops.
	/// </summary>
	AnimationState smoothRotation;
	AnimationState smoothPitch;
	
	/// <summary>
	/// Signed turn intent in [-1, 1] kept between frames; its sign picks the direction and its size
	/// scales yaw speed.
	/// </summary>
	float rotationDeltaAccumulator = 0.0f;
	float pitchDeltaAccumulator = 0.0f;
	
	/// <summary>
	/// Target FOV that input moves; the camera's actual FOV trails it through currentZoomSpeed.
	/// </summary>
	float dstFov;
	
	/// <summary>
	/// Signed FOV rate in degrees per second, carried between frames so zoom eases in.
	/// </summary>
	float currentZoomSpeed = 0.0f;
	//======================================================================
	// Function
	//======================================================================
	void Start()
	{
        smoothPitch = animation["smoothPitch"];
		smoothPitch.normalizedTime = 0.5f;
		smoothPitch.normalizedSpeed = 0.0f;
		smoothPitch.weight = 1.0f;
		smoothPitch.enabled = true;
		
		smoothRotation = animation["smoothRotation"];
		smoothRotation.normalizedTime = 0.5f;
		smoothRotation.normalizedSpeed = 0.0f;
		smoothRotation.weight = 1.0f;	
		smoothRotation.enabled = true;
		
		gameObject.transform.localEulerAngles = ClampRotation( gameObject.transform.localEulerAngles );
		// Seeding dstFov with the clamped current FOV keeps the first frames from zooming.
		childCamera.fieldOfView = dstFov = ClampFOV( childCamera.fieldOfView );
	}
	
	void Update()
	{
		// The early return freezes yaw, pitch and FOV while Shift is held.
		if( Input.GetKey( KeyCode.LeftShift ) ) //rotate camera inside, not move logic camera
		{
			Vector3 euler = new Vector3( -Input.GetAxis( "Mouse Y"), Input.GetAxis( "Mouse X"), 0 );
			childCamera.transform.Rotate( euler );
			return;
		}
		
		//================================================================
		//get move accumulator		
		//================================================================
		Vector3 eulerAngles = gameObject.transform.localEulerAngles;
		
		Vector3 mousePos = Input.mousePosition;
		bool bWillSmoothIncreaseSpeed = false; //speed will incredase to maxSpeed smoothly
		bool bWillSmoothDecraseSpeed = false;  //speed will decrease accumulator
		bool bCleanAccumulator = false;		   //mouse left active pixel, clean accumulator
		
		float deltaAccumulatorRotate = 0.0f; //accumulator delta by rotate and key  accumulator
		// Holding both the right and left keys cancels to 0, which hands control to the mouse path
		// below.
		if( Input.GetKey( KeyCode.RightArrow ) || Input.GetKey( KeyCode.D ) )
			deltaAccumulatorRotate += rotateByKeyAccumulationDelta;
		if( Input.GetKey( KeyCode.LeftArrow ) || Input.GetKey( KeyCode.A ) )
			deltaAccumulatorRotate += -rotateByKeyAccumulationDelta;
		
		// Mouse input only counts while the cursor is within activePixels of the left or right
		// screen edge; anywhere else the accumulator is cleared.
		if( deltaAccumulatorRotate == 0.0f )
		{
			deltaAccumulatorRotate = Input.GetAxis( "Mouse X" ) * rotationAccumulatorRatio;
			bool mousePosIsActive = false;
			if( mousePos.x > Screen.width - activePixels )
			{
				mousePosIsActive = true;
				
				// At the right edge, any leftward motion or leftover leftward accumulation resets
				// turning instead of reversing it.
				if( deltaAccumulatorRotate < 0.0f || rotationDeltaAccumulator < 0.0f )
					bCleanAccumulator = true;
			}
			if( mousePos.x < activePixels )
			{
				mousePosIsActive = true;
				
				if(  deltaAccumulatorRotate > 0.0f || rotationDeltaAccumulator > 0.0f )
					bCleanAccumulator = true;
			}
			
			if( mousePosIsActive == false )
				bCleanAccumulator = true;
		}

		// A delta whose sign opposes the stored one resets it to zero, so a reversal always
		// restarts from standstill.
		if( deltaAccumulatorRotate * rotationDeltaAccumulator < 0.0f )
			bCleanAccumulator = true;
		
		// Example: D held at 0.02 s per frame adds 0.9 × 0.02 = 0.018 per frame, so full strength
		// 1 arrives after about 56 frames.
		rotationDeltaAccumulator += deltaAccumulatorRotate * Time.deltaTime;
		
		if( bCleanAccumulator )
			rotationDeltaAccumulator = 0.0f;
		
		// The clamp caps yaw at maxRotateSpeed × rotateSpeedRatio degrees per second.
		rotationDeltaAccumulator = Mathf.Clamp( rotationDeltaAccumulator, -1.0f, 1.0f);
		
		//compute speed type
		bWillSmoothIncreaseSpeed = (rotationDeltaAccumulator > 0.0f);
		bWillSmoothDecraseSpeed = (rotationDeltaAccumulator < 0.0f);
		
		if( bWillSmoothIncreaseSpeed )
			smoothRotation.normalizedSpeed = -1.0f;
		
		if( bWillSmoothDecraseSpeed )
			smoothRotation.normalizedSpeed = 1.0f;
		
		if( (!bWillSmoothDecraseSpeed) && (!bWillSmoothIncreaseSpeed) )
		{
			smoothRotation.speed = 0.0f;
			smoothRotation.normalizedTime = 0.5f;	
		}
		
		if( bWillSmoothIncreaseSpeed )
			eulerAngles.y += Time.deltaTime * maxRotateSpeed * rotateSpeedRatio * rotationDeltaAccumulator;
		
		if( bWillSmoothDecraseSpeed )
			eulerAngles.y += Time.deltaTime * maxRotateSpeed * rotateSpeedRatio * rotationDeltaAccumulator;
		
		//same as other direction
		bWillSmoothIncreaseSpeed = false;
		bWillSmoothDecraseSpeed = false;
		bCleanAccumulator = false;
			
		// This local shadows the field of the same name: plain pitchDeltaAccumulator is this
		// frame's delta, and this.pitchDeltaAccumulator is the stored one.
		float pitchDeltaAccumulator = 0.0f;
		
		if( Input.GetKey( KeyCode.UpArrow ) || Input.GetKey( KeyCode.W ) )
			pitchDeltaAccumulator += pitchByKeyAccumulationDelta;
		if( Input.GetKey( KeyCode.DownArrow ) || Input.GetKey( KeyCode.S ) )
			pitchDeltaAccumulator += -pitchByKeyAccumulationDelta;
		
		// Same edge rule as yaw, using the top and bottom screen edges.
		if( pitchDeltaAccumulator == 0.0f )
		{
			pitchDeltaAccumulator = Input.GetAxis( "Mouse Y" ) * pitchAccumulatorRatio;
			
			bool mousePosIsActive = false;
			if( mousePos.y > Screen.height - activePixels )
			{
				mousePosIsActive = true;
				
				if( pitchDeltaAccumulator < 0.0f || this.pitchDeltaAccumulator < 0.0f )
					bCleanAccumulator = true;
			}
			if( mousePos.y < activePixels )
			{
				mousePosIsActive = true;
				
				if( pitchDeltaAccumulator > 0.0f || this.pitchDeltaAccumulator > 0.0f )
					bCleanAccumulator = true;
			}
			
			if( mousePosIsActive == false )
				bCleanAccumulator = true;
		}
		
	
		
		if( pitchDeltaAccumulator * this.pitchDeltaAccumulator < 0.0f )
			bCleanAccumulator = true;
		
		//add accumulator
		this.pitchDeltaAccumulator += pitchDeltaAccumulator * Time.deltaTime;
		
		//clean accumulator
		if( bCleanAccumulator )
			this.pitchDeltaAccumulator = 0.0f;
		
		this.pitchDeltaAccumulator = Mathf.Clamp( this.pitchDeltaAccumulator, -1.0f, 1.0f );
		
		bWillSmoothIncreaseSpeed = (this.pitchDeltaAccumulator > 0.0f);
		bWillSmoothDecraseSpeed = (this.pitchDeltaAccumulator < 0.0f);
		
		if( bWillSmoothIncreaseSpeed )
			smoothPitch.normalizedSpeed = -1.0f;
		
		if( bWillSmoothDecraseSpeed )
			smoothPitch.normalizedSpeed = 1.0f;
		
		if( (!bWillSmoothDecraseSpeed) && (!bWillSmoothIncreaseSpeed) )
		{
			smoothPitch.speed = 0.0f;
			smoothPitch.normalizedTime = 0.5f;			
		}
		
		// The accumulator is negated, so positive intent (Up, W, or the mouse at the top edge)
		// lowers eulerAngles.x.
		if( bWillSmoothIncreaseSpeed )
			eulerAngles.x += Time.deltaTime * maxPitchSpeed * pitchSpeedRatio * -this.pitchDeltaAccumulator;
					
		if( bWillSmoothDecraseSpeed )
			eulerAngles.x += Time.deltaTime * maxPitchSpeed * pitchSpeedRatio * -this.pitchDeltaAccumulator;
		
	
		// Only pitch is clamped; yaw passes through unchanged.
		gameObject.transform.localEulerAngles = ClampRotation( eulerAngles );
		
		//================================================================
		//get Fov
		//================================================================
		float fovDelta = 0.0f;
		// Q and PageUp narrow the FOV, and E and PageDown widen it.
		if( Input.GetKey( KeyCode.PageUp )|| Input.GetKey( KeyCode.Q ) )
			fovDelta -= onkeyScrollWheelPerSecond * Time.deltaTime;
		if( Input.GetKey( KeyCode.PageDown ) || Input.GetKey( KeyCode.E ) )
			fovDelta += onkeyScrollWheelPerSecond * Time.deltaTime;
		
		float wheelScroll = Input.GetAxis( "Mouse ScrollWheel" );
		// The scroll value is negated, so scrolling forward narrows the FOV; a wheel value of 0.1
		// at 30 per scroll moves the target by 3 degrees.
		fovDelta += -wheelScroll * fovPerWheelScroll;
		
		dstFov = ClampFOV( dstFov + fovDelta );
		
		//================================================================
		// Process Zoom
		//================================================================
		float zoomDelta = (dstFov - childCamera.fieldOfView) * zoomSpeedRatio;
		// Example: target 60, current 40 and ratio 2 give zoomDelta 40; speed grows by 40 × dt
		// each frame, capped at 40 degrees per second.
		currentZoomSpeed += zoomDelta * Time.deltaTime;
		// As the gap closes, the cap shrinks with it, so zoom slows near the target.
		currentZoomSpeed = Mathf.Clamp( currentZoomSpeed, -Mathf.Abs(zoomDelta), Mathf.Abs(zoomDelta) );
		
		childCamera.fieldOfView = ClampFOV( childCamera.fieldOfView  + currentZoomSpeed * Time.deltaTime );
	}
	public Vector3 ClampRotation( Vector3 eulerAngles )
	{
		eulerAngles.x = Mathf.Clamp( eulerAngles.x, minPitch, maxPitch );
		
		return eulerAngles;
	}
	
	public float ClampFOV( float fov )
	{
		return Mathf.Clamp( fov, minFov, maxFov );
	}
	
	public float GetCurrentCameraNormalizedFOV ()
	{
		// Example: FOV 70 with limits 20 and 120 gives (70 - 20) / 100 = 0.5.
		return (childCamera.fieldOfView - minFov)/(maxFov-minFov);
	}
}
