/*
 * On Start, spawns a notification prefab at a transform and wraps it in a
 * ShowHideNotificationObject with a controller. It then registers the notification with the game's
 * notification center. Optionally, it destroys its own object once the notification is destroyed.
 */
using UnityEngine;
using System;

public class SpawnShowHideNotificationComponent : MonoBehaviour
{
	public GameObject notificationPrefab;
	public Transform position;
	public bool destroyAfterNotificationDestroyed = false;

	private ShowHideNotificationObject NotificationObject { get; set; }

	private void Start()
	{
		if (notificationPrefab == null)
			throw new NullReferenceException("notificationPrefab");
		if (position == null)
			position = transform;

		var notificationPosition = new Vector3Transform(position);

		var notificationInstance = UnityEngine.Object.Instantiate(notificationPrefab, notificationPosition.Vector3, Quaternion.identity) as GameObject;
		NotificationObject = new ShowHideNotificationObject(notificationInstance, notificationPosition);
		NotificationObject.Destroyed += NotificationObject_Destroyed;

		var controller = new ShowHideNotificationController(NotificationObject);

		GameRoot.Instance.NotificationCenter.AddNotification(NotificationObject);
	}

	private void NotificationObject_Destroyed(object sender, EventArgs e)
	{
		// Unity reports a destroyed component as equal to null, so nothing happens if this
		// component is already gone.
		if (destroyAfterNotificationDestroyed && this != null)
		{
			ObjectUtils.Destroy(gameObject);
		}
	}
}
