using UnityEngine;
using System;

/// <summary>
/// Script used to align this object to screen after controls update
/// </summary>
public class AlignObjectToScreenComponent : MonoBehaviour
{
	public Camera guiCamera;

	public Vector3 viewportPosition = Vector3.zero;

	public float CurrentAspectRatio { get; protected set; }

	/// <summary>
	/// Initialize variables
	/// </summary>
	protected void Awake()
	{
		if (guiCamera == null)
		{
			throw new NullReferenceException("guiCamera");
		}

		UpdateControl();
	}

	protected void Start()
	{
		UpdateControl();
	}

	private void Update()
	{
		UpdateControl();
	}

	/// <summary>
	/// Controls update method
	/// </summary>
	private void UpdateControl()
	{
		// Repositions only when the aspect ratio changes, keeping the viewport anchor under
		// resizes.
		if (CurrentAspectRatio == guiCamera.aspect)
		{
			return;
		}

		CurrentAspectRatio = guiCamera.aspect;

		Vector3 newPosition = guiCamera.ViewportToWorldPoint(viewportPosition);
		// Keeps the object's own depth; only the viewport X and Y are applied.
		newPosition.z = transform.position.z;
		transform.position = newPosition;
	}
}
