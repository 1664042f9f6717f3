/*
 * Keeps a GUI indicator over a world object that a messenger message selects. Each LateUpdate
 * projects the target's mesh bounds through the main camera into viewport space. It then moves the
 * indicator to the same viewport point seen through the GUI camera and scales it to the projected
 * radius. A null target deactivates the indicator's GameObject, whether that null arrives in a
 * message or the target is later destroyed.
 */
using UnityEngine;

public class BoundsIndicatorComponent : MonoBehaviour
{
	public Transform target;
	public float baseRadiusInViewport = 0.05f;
	void Awake()
	{
		// The listener is added before Hide deactivates the object, so SetTarget can still
		// reactivate it later.
		Messenger.AddListener<SetValueMessage<Transform>>(MessangerMessage. SetTutorialSelectionIndicatorTarget, SetTarget);
		Hide();
	}

	void LateUpdate()
	{
		if (target == null)
			Hide();
		else
			UpdateIndicatorPosition();
	}
	void UpdateIndicatorPosition()
	{
		Camera guiCamera = GameRoot.Instance.CameraManager.GUICamera.Value;
		Camera mainCamera = GameRoot.Instance.CameraManager.MainCamera.Value;

		Bounds bounds;
		// The filter keeps only MeshRenderer and SkinnedMeshRenderer, so the bounds cover only
		// those renderers.
		ObjectUtils.CalculateBounds(target, out bounds, false, delegate(Renderer x) { return x is MeshRenderer || x is SkinnedMeshRenderer; });
		Vector3[] boundsCorners = GraphicsUtils.GetBoundsCorners(bounds);
		// Zeroing z leaves flat viewport x,y coordinates, so the corner distances below ignore
		// camera depth.
		Vector3[] boundsCornersInViewport = boundsCorners.Convert(x => Vector3.Scale(mainCamera.WorldToViewportPoint(x), new Vector3(1, 1, 0)));
		Vector3 boundsCenterInViewport = mainCamera.WorldToViewportPoint(bounds.center);
		boundsCenterInViewport.z = 0;
		Vector3 furthestCornerInViewport = boundsCornersInViewport.MaxBy(x => (x - boundsCenterInViewport).sqrMagnitude); 
		float radiusInViewport = (furthestCornerInViewport - boundsCenterInViewport).magnitude;
		Vector3 worldPosition = guiCamera.ViewportToWorldPoint(boundsCenterInViewport);
		worldPosition.z = transform.position.z;
		transform.position = worldPosition;
		// Scale is the projected radius over the base radius: with the default 0.05, a farthest
		// corner 0.1 viewport units from the centre gives scale 2.
		transform.localScale = Vector3.one * (radiusInViewport / baseRadiusInViewport);
	}
	void SetTarget(SetValueMessage<Transform> message)
	{
		target = message.Value;
		if (target == null)
			Hide();
		else
		{
			Show();
			UpdateIndicatorPosition();
		}
	}
	void Show()
	{
		gameObject.SetActive(true);
	}
	void Hide()
	{
		gameObject.SetActive(false);
	}
}
