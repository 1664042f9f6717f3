/*
 * Turns this object around its local Y axis (yaw) and X axis (pitch), and eases the child camera's
 * field of view toward a target. Input comes from held keys or from mouse motion while the cursor
 * sits in a band at the screen edge. Start fetches two legacy animation states, parks them at
 * their midpoint with zero speed, and clamps the starting pitch and FOV. Each Update builds a
 * signed accumulator per axis in [-1, 1]: it grows while input keeps one sign and drops to zero
 * when the sign flips or the cursor leaves the edge band. Its sign picks the animation direction
 * and its size scales the angle change, after which FOV chases dstFov at a speed bounded by the
 * remaining gap.
 */
using UnityEngine;

/// <summary>
/// 第三人称相机
/// </summary>
public class RotationalCamera: MonoBehaviour
{
	/// <summary>
	/// 屏幕边缘触发转动的像素宽度
	/// </summary>
	public int activePixels = 10;
	/// <summary>
	/// 最高俯视夹角
	/// </summary>
	public float maxPitch = 70;
	/// <summary>
	/// 最低俯视夹角
	/// </summary>
	public float minPitch = 10;
	/// <summary>
	/// 俯视速度比例
	/// </summary>
	public float pitchSpeedRatio;
	/// <summary>
	/// 俯视鼠标移动缩放
	/// </summary>
	public float pitchAccumulatorRatio = 4;
	/// <summary>
	/// 最大俯视速度
	/// </summary>
	public float maxPitchSpeed = 30;
	/// <summary>
	/// 按键俯视累加
	/// </summary>
	public float pitchByKeyAccumulationDelta = 0.9f;
	/// <summary>
	/// 旋转速度比例
	/// </summary>
	public float rotateSpeedRatio;
	/// <summary>
	/// 旋转鼠标移动缩放
	/// </summary>
	public float rotationAccumulatorRatio = 4;
	/// <summary>
	/// 最大旋转速度
	/// </summary>
	public float maxRotateSpeed = 30;
	/// <summary>
	/// 按键旋转累加
	/// </summary>
	public float rotateByKeyAccumulationDelta = 0.9f;

	/// <summary>
	/// 相机Fov的上限
	/// </summary>
	public float maxFov = 120;
	/// <summary>
	/// 相机Fov的下限
	/// </summary>
	public float minFov = 20;
	/// <summary>
	/// 每单位滑动条位置对应的Fov收缩
	/// </summary>
	public float fovPerWheelScroll = 30;
	/// <summary>
	/// 按键方式每秒收缩的滑动条滚轮量
	/// </summary>
	public float onkeyScrollWheelPerSecond = 90;
	/// <summary>
	/// 视角缩放速度比例
	/// </summary>
	public float zoomSpeedRatio = 2;

	/// <summary>
	/// 真正改动的相机
	/// </summary>
	public Camera childCamera;

	/// <summary>
	/// Animation states driven at normalizedSpeed ±1 while turning and put back to time 0.5 when
	/// the matching accumulator is zero.
	/// </summary>
	private AnimationState smoothRotation;
	private AnimationState smoothPitch;
	/// <summary>
	/// Signed ramps kept in [-1, 1]; each frame adds delta * deltaTime, so turning speeds up the
	/// longer input is held. Example: key delta 0.9 at 60 fps adds 0.015 per frame, reaching 1
	/// after about 67 frames.
	/// </summary>
	private float rotationDeltaAccumulator;
	private float pitchDeltaAccumulator;

	/// <summary>
	/// Target FOV; every write goes through ClampFOV, so it stays within minFov..maxFov.
	/// currentZoomSpeed carries over between frames.
	/// </summary>
	private float dstFov;
	private float currentZoomSpeed;

	void Start()
	{
		// Needs the object's Animation component to hold states named smoothPitch and
		// smoothRotation; the indexer result is used without a check.
		smoothPitch = animation["smoothPitch"];
		// Midpoint with zero speed leaves the state parked, matching the idle reset in Update.
		smoothPitch.normalizedTime = 0.5f;
		smoothPitch.normalizedSpeed = 0;
		smoothPitch.weight = 1;
		smoothPitch.enabled = true;

		smoothRotation = animation["smoothRotation"];
		smoothRotation.normalizedTime = 0.5f;	
		smoothRotation.normalizedSpeed = 0;
		smoothRotation.weight = 1;
		smoothRotation.enabled = true;

		gameObject.transform.localEulerAngles = ClampRotation(gameObject.transform.localEulerAngles);

		// Target and current FOV start equal, so no zoom happens until input changes dstFov.
		childCamera.fieldOfView = dstFov = ClampFOV(childCamera.fieldOfView);
	}
	
	void Update()
	{
		Vector3 dstAngles = gameObject.transform.localEulerAngles;
		Vector3 mousePosition = Input.mousePosition;
		
		bool needTurnRight = false;
		bool needTurnLeft = false;
		
		bool resetRotationDelta = false;
		float horizontalDelta = 0;
		// D/Right adds and A/Left subtracts; holding both cancels to 0, which falls through to the
		// mouse path.
		if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow)) {
			horizontalDelta += rotateByKeyAccumulationDelta;
		}
		if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow)) {
			horizontalDelta += -rotateByKeyAccumulationDelta;
		}
		// Mouse motion counts only inside the activePixels band at the left or right edge. Moving
		// away from that edge, or an accumulator of the other sign, resets; a cursor outside both
		// bands always resets.
		if (horizontalDelta == 0) {
			horizontalDelta = Input.GetAxis("Mouse X") * rotationAccumulatorRatio;
			bool hasHit = false;
			if (mousePosition.x > Screen.width - activePixels) {
				hasHit = true;
				if (horizontalDelta < 0 || rotationDeltaAccumulator < 0) {
					resetRotationDelta = true;
				}
			}
			if (mousePosition.x < activePixels) {
				hasHit = true;
				if (horizontalDelta > 0 || rotationDeltaAccumulator > 0) {
					resetRotationDelta = true;
				}
			}
			if (!hasHit) {
				resetRotationDelta = true;
			}
		}
		
		// A direction change restarts from zero instead of first unwinding the old accumulated
		// value.
		if (horizontalDelta * rotationDeltaAccumulator < 0) {
			resetRotationDelta = true;
		}
		
		// The reset is applied after the add, so a reset frame always ends at exactly 0.
		rotationDeltaAccumulator += horizontalDelta * Time.deltaTime;

		if (resetRotationDelta) {
			rotationDeltaAccumulator = 0;
		}
		rotationDeltaAccumulator = Mathf.Clamp(rotationDeltaAccumulator, -1, 1);
		
		needTurnRight = rotationDeltaAccumulator > 0;
		needTurnLeft = rotationDeltaAccumulator < 0;

		// Turning right plays the state backward (-1) and left forward (+1).
		if (needTurnRight) {
			smoothRotation.normalizedSpeed = -1f;
		}
		if (needTurnLeft) {
			smoothRotation.normalizedSpeed = 1f;
		}
		if (!needTurnRight && !needTurnLeft){
			smoothRotation.speed = 0;
			smoothRotation.normalizedTime = 0.5f;
		}

		// Yaw step = deltaTime * maxRotateSpeed * rotateSpeedRatio * accumulator. Example: 0.02 s,
		// 30, ratio 1, accumulator 0.5 adds 0.3 degrees.
		if (needTurnRight) {
			dstAngles.y += Time.deltaTime * maxRotateSpeed * rotateSpeedRatio * (rotationDeltaAccumulator);
		}
		if (needTurnLeft) {
			dstAngles.y += Time.deltaTime * maxRotateSpeed * rotateSpeedRatio * (rotationDeltaAccumulator);
		}
		
		bool needTurnUp = false;
		bool needTurndown = false;
		
		bool resetPitchDelta = false;
		float verticalDelta = 0;
		// W/Up give a positive delta and S/Down a negative one; the rest follows the yaw scheme
		// using the top and bottom edge bands.
		if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow)) {
			verticalDelta += pitchByKeyAccumulationDelta;
		}
		if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow)) {
			verticalDelta += -pitchByKeyAccumulationDelta;
		}
		if (verticalDelta == 0) {
			verticalDelta = Input.GetAxis("Mouse Y") * pitchAccumulatorRatio;
			bool hasHit = false;
			if (mousePosition.y > Screen.height - activePixels) {
				hasHit = true;
				if (verticalDelta < 0 || pitchDeltaAccumulator < 0) {
					resetPitchDelta = true;
				}
			}
			if (mousePosition.y < activePixels) {
				hasHit = true;
				if (verticalDelta > 0 || pitchDeltaAccumulator > 0) {
					resetPitchDelta = true;
				}
			}
			if (!hasHit) {
				resetPitchDelta = true;
			}
		}
		
		if (verticalDelta * pitchDeltaAccumulator < 0) {
			resetPitchDelta = true;
		}
		
		pitchDeltaAccumulator += verticalDelta * Time.deltaTime;
		
		if (resetPitchDelta) {
			pitchDeltaAccumulator = 0;
		}
		pitchDeltaAccumulator = Mathf.Clamp(pitchDeltaAccumulator, -1, 1);
		
		needTurnUp = pitchDeltaAccumulator > 0;
		needTurndown = pitchDeltaAccumulator < 0;

		if (needTurnUp) {
			smoothPitch.normalizedSpeed = -1f;
		}
		if (needTurndown) {
			smoothPitch.normalizedSpeed = 1f;
		}
		if (!needTurnUp && !needTurndown){
			smoothPitch.speed = 0;
			smoothPitch.normalizedTime = 0.5f;
		}
		
		if (needTurnUp) {
			// The accumulator is negated, so a positive (up) value lowers Euler x.
			dstAngles.x += Time.deltaTime * maxPitchSpeed * pitchSpeedRatio * (-pitchDeltaAccumulator);
		}
		if (needTurndown) {
			dstAngles.x += Time.deltaTime * maxPitchSpeed * pitchSpeedRatio * (-pitchDeltaAccumulator);
		}
		
		// Only x is clamped to [minPitch, maxPitch]; yaw passes through.
		gameObject.transform.localEulerAngles = ClampRotation(dstAngles);


		// Q/Keypad minus lowers the target FOV and E/Keypad plus raises it, by
		// onkeyScrollWheelPerSecond degrees per second. Scrolling forward (positive axis) lowers
		// it by fovPerWheelScroll per axis unit.
		float fovDelta = 0;
		if (Input.GetKey(KeyCode.KeypadMinus) || Input.GetKey(KeyCode.Q)) {
			fovDelta -= onkeyScrollWheelPerSecond * Time.deltaTime;
		}
		if (Input.GetKey(KeyCode.KeypadPlus) || Input.GetKey(KeyCode.E)) {
			fovDelta += onkeyScrollWheelPerSecond * Time.deltaTime;
		}
		float wheelDelta = Input.GetAxis("Mouse ScrollWheel");
		fovDelta += -wheelDelta * fovPerWheelScroll;
		dstFov = ClampFOV(dstFov + fovDelta);

		// Zoom speed accelerates by gap * zoomSpeedRatio per second but is capped at |gap *
		// zoomSpeedRatio|, so it slows near the target. Example: gap 10, ratio 2 gives a cap of 20
		// deg/s and gains 0.4 per frame at 0.02 s.
		float currentSpeed = (dstFov - childCamera.fieldOfView) * zoomSpeedRatio;
		currentZoomSpeed += currentSpeed * Time.deltaTime;
		currentZoomSpeed = Mathf.Clamp(currentZoomSpeed, -Mathf.Abs(currentSpeed), Mathf.Abs(currentSpeed));
		childCamera.fieldOfView = ClampFOV(childCamera.fieldOfView + currentZoomSpeed * Time.deltaTime);
	}

	public Vector3 ClampRotation(Vector3 eulerAngles) {
		eulerAngles.x = Mathf.Clamp(eulerAngles.x, minPitch , maxPitch);
		return eulerAngles;
	}
	public float ClampFOV(float fov) {
		return Mathf.Clamp(fov, minFov, maxFov);
	}
	/// <summary>
	/// 0 at minFov and 1 at maxFov; with the defaults 20..120, a FOV of 70 gives 0.5.
	/// </summary>
	public float GetCurrentCameraNormalizedFOV()
	{
		return (childCamera.fieldOfView - minFov) / (maxFov - minFov);
	}
}
