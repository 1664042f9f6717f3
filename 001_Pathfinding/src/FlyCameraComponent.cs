/*
 * A free-look flying camera driven each frame by mouse and keyboard. Mouse movement builds target
 * yaw and pitch, which the real rotation eases toward. Movement keys move the camera along its own
 * forward and right axes: Left Shift moves fast and either Control key moves slow. Q and E move it
 * along its up axis.
 */
using UnityEngine;

public class FlyCameraComponent : MonoBehaviour
{
	public float cameraSensitivity = 90f;
	public float climbSpeed = 4f;
	public float normalMoveSpeed = 10f;
	public float slowMoveFactor = 0.25f;
	public float fastMoveFactor = 3f;

	private float rotationX;
	private float rotationY;
	private float rotationXVelo;
	private float rotationYVelo;
	private float targetRotationX;
	private float targetRotationY;

	private void Update()
	{
		targetRotationX += Input.GetAxis("Mouse X") * cameraSensitivity * Time.deltaTime;
		targetRotationY += Input.GetAxis("Mouse Y") * cameraSensitivity * Time.deltaTime;
		// Pitch is limited to straight up or down, so the view cannot flip over.
		targetRotationY = Mathf.Clamp(targetRotationY, -90f, 90f);

		// SmoothDampAngle eases toward the target over about 0.1 seconds; the velocity fields
		// carry its state between frames.
		rotationX = Mathf.SmoothDampAngle(rotationX, targetRotationX, ref rotationXVelo, 0.1f);
		rotationY = Mathf.SmoothDampAngle(rotationY, targetRotationY, ref rotationYVelo, 0.1f);

		transform.localRotation = Quaternion.AngleAxis(rotationX, Vector3.up);
		transform.localRotation *= Quaternion.AngleAxis(rotationY, Vector3.left);

		// Shift is checked first, so holding both Shift and Control gives the fast speed.
		if (Input.GetKey (KeyCode.LeftShift))
		{
			transform.position += transform.forward * (normalMoveSpeed * fastMoveFactor) * Input.GetAxis("Vertical") * Time.deltaTime;
			transform.position += transform.right * (normalMoveSpeed * fastMoveFactor) * Input.GetAxis("Horizontal") * Time.deltaTime;
		}
		else if (Input.GetKey (KeyCode.LeftControl) || Input.GetKey (KeyCode.RightControl))
		{
			transform.position += transform.forward * (normalMoveSpeed * slowMoveFactor) * Input.GetAxis("Vertical") * Time.deltaTime;
			transform.position += transform.right * (normalMoveSpeed * slowMoveFactor) * Input.GetAxis("Horizontal") * Time.deltaTime;
		}
		else
		{
			transform.position += transform.forward * normalMoveSpeed * Input.GetAxis("Vertical") * Time.deltaTime;
			transform.position += transform.right * normalMoveSpeed * Input.GetAxis("Horizontal") * Time.deltaTime;
		}

		if (Input.GetKey(KeyCode.Q))
		{
			transform.position += transform.up * climbSpeed * Time.deltaTime;
		}
		// Holding Q and E together cancels out.
		if (Input.GetKey(KeyCode.E))
		{
			transform.position -= transform.up * climbSpeed * Time.deltaTime;
		}

		if (Input.GetKeyDown(KeyCode.End))
		{
			Screen.lockCursor = (Screen.lockCursor == false) ? true : false;
		}
	}
}
