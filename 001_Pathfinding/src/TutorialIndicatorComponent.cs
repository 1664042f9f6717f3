/*
 * Points a GUI indicator at one of a fixed set of objects, chosen by name through a messenger
 * message. A matching name makes the indicator follow that object's transform on every Update. An
 * empty name, an unknown name, or a target that stops being available deactivates the indicator.
 * Optionally the indicator is rotated in the screen plane along the line from a viewport anchor
 * point.
 */
using UnityEngine;

public class TutorialIndicatorComponent : MonoBehaviour 
{
	public GameObject[] supportedObjects;
	public bool setOrientation = false;
	public Vector3 orientationViewportAnchorPoint;
	public bool reverseDirection = false;
	
	private IVector3 TargetPosition
	{
		get;
		set;
	}
	
	void Awake ()
	{
		// Calling with a null name first deactivates the object and clears any target before the
		// listener is added.
		SetTutorialIndicatorTarget(new SetValueMessage<string>(null));
		Messenger.AddListener<SetValueMessage<string>>(MessangerMessage.SetTutorialIndicatorTarget, SetTutorialIndicatorTarget);
	}

	#region Event handling

	private void SetTutorialIndicatorTarget(SetValueMessage<string> message)
	{
		if (string.IsNullOrEmpty(message.Value))
		{
			gameObject.SetActive(false);
			TargetPosition = null;
		}
		else
		{
			foreach (GameObject insectType in supportedObjects)
			{
				// The first supported object whose GameObject name matches exactly is used.
				if (insectType.name == message.Value)
				{
					Debug.Log(message.Value);
					TargetPosition = new Vector3Transform(insectType.transform);
					gameObject.SetActive(true);
					UpdateTransformation();
					return;
				}
			}
			// No supported object carries this name, so it falls back to the hidden state.
			SetTutorialIndicatorTarget(new SetValueMessage<string>(null));
		}
	}

	private void Update()
	{
		UpdateTransformation();
	}

	#endregion
	
	private void UpdateTransformation()
	{
		if (TargetPosition == null)
			return;
		
		if (!TargetPosition.IsAvailable)
		{
			SetTutorialIndicatorTarget(new SetValueMessage<string>(null));
			return;
		}
		
		Vector3 pos = TargetPosition.Vector3;
		// Only x and y follow the target; the indicator keeps its own z depth.
		pos.z = transform.position.z;
		transform.position = pos;
		
		if (setOrientation)
		{
			Camera guiCamera = GameRoot.Instance.CameraManager.GUICamera.Value;
			Vector3 orientationAnchor = guiCamera.ViewportToWorldPoint(orientationViewportAnchorPoint);
			Vector3 dir = pos - orientationAnchor;
			if (reverseDirection)
				dir = -dir;
			dir.Normalize();
			// If the indicator sits exactly on the anchor, the direction is zero and up is used
			// instead; otherwise z is zeroed so the rotation stays in the screen plane.
			if (dir == Vector3.zero)
				dir = Vector3.up;
			else
				dir.z = 0;
			// LookRotation with forward fixed to +z turns the indicator's local up toward dir.
			transform.rotation = Quaternion.LookRotation(Vector3.forward, dir);
		}
	}
}
