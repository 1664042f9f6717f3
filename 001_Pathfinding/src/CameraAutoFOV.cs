/*
 * Sets the camera's vertical field of view wide enough to hold the listed objects. Start records
 * the camera's position and axes once. Every fit then measures each object's eight bounding-box
 * corners from that recorded pose, or its position when no bounds are found. The horizontal need
 * is converted to a vertical angle for the current aspect, and the larger of the two wins. Update
 * refits only when the aspect changes, so moving the camera later does not change the result.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraAutoFOV : MonoBehaviour
{
	public GameObject[] objectsInView;
	
	private float lastAspectRatio;
	
	private Camera Camera { get; set; }
	private Vector3 CameraBesePosition { get; set; }
	private Vector3 CameraBeseForward { get; set; }
	private Vector3 CameraBeseUp { get; set; }
	private Vector3 CameraBeseRight { get; set; }
	
	private void Start()
	{
		Camera = camera;
		var cameraTransform = Camera.transform;
		CameraBesePosition = cameraTransform.position;
		CameraBeseForward = cameraTransform.forward;
		CameraBeseUp = cameraTransform.up;
		CameraBeseRight = cameraTransform.right;
		ValidateCameraFov();
	}
	
	private void ValidateCameraFov()
	{
		lastAspectRatio = Camera.aspect;
		float hFOV;
		float vFOV;
		if (CalculateFovForObjects(CameraBesePosition, 
			CameraBeseForward, CameraBeseUp, CameraBeseRight, 
			objectsInView, out hFOV, out vFOV))
		{
			var aspectRatio = Camera.aspect;
			// The horizontal angle is turned into a vertical one by dividing the tangent of its half
			// angle by the aspect, so the larger of the two needs wins. Example: hFOV 80 at aspect 2
			// gives about 45.5, and a vFOV of 30 gives about 45.5.
			var vFovHorizontal = 2.0f * Mathf.Atan(Mathf.Tan(hFOV * 0.5f * Mathf.Deg2Rad) / aspectRatio) * Mathf.Rad2Deg;
			Camera.fieldOfView = Mathf.Max(vFovHorizontal, vFOV);
		}
	}
	
	private bool CalculateFovForObjects(Vector3 camPos, Vector3 camDir, Vector3 camUp, Vector3 camRight, GameObject[] viewObjects, out float hFOV, out float vFOV)
	{
		hFOV = 0.0f;
		vFOV = 0.0f;
		
		if (viewObjects == null)
			return false;
		
		var bounds = new List<Vector3>();
		for (int i = 0; i < viewObjects.Length; i++)
		{
			Bounds bound;
			if (ObjectUtils.CalculateBounds(viewObjects[i].transform, out bound))
			{
				// The three sign loops visit all eight corners: center (0,0,0) with extents
				// (1,2,3) gives (±1,±2,±3).
				for (int x = -1; x <= 1; x += 2)
				{
					for (int y = -1; y <= 1; y += 2)
					{
						for (int z = -1; z <= 1; z += 2)
						{
							bounds.Add(bound.center + Vector3.Scale(bound.extents, new Vector3(x, y, z)));
						}
					}
				}
			}
			else
			{
				bounds.Add(viewObjects[i].transform.position);
			}
		}
		
		if (bounds.Count == 0)
			return false;
		
		for (int i = 0; i < bounds.Count; i++)
		{
			var dir = (bounds[i] - camPos).normalized;
			
			// The view is centred on camDir, so each off-axis angle is doubled: a point 30 degrees
			// to one side needs a 60-degree field. The maximum over all points is kept.
			var angle = Mathf.Abs(MathUtils.AngleSigned(camDir, dir, camUp)) * 2.0f;
			hFOV = Mathf.Max(hFOV, angle);
			
			angle = Mathf.Abs(MathUtils.AngleSigned(camDir, dir, camRight)) * 2.0f;
			vFOV = Mathf.Max(vFOV, angle);
		}
		
		return true;
	}
	
	private void Update()
	{
		if (Camera.aspect != lastAspectRatio)
			ValidateCameraFov();
	}
}
