/*
 * Creates world-anchored notifications from prefabs and keeps their game objects placed in front
 * of a GUI camera. Each factory checks its position and prefab, instantiates the prefab at the
 * world position, wraps it and adds it to a collection. The collection's change event hooks the
 * item's Destroyed event, so a destroyed notification removes itself. Update runs every frame: it
 * projects each tracked position through the world camera, then positions and scales the object
 * for the GUI camera. Both cameras are cached and re-read whenever the camera manager reports a
 * change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NotificationCenter : INotificationCenter
{
    /// <summary>
    /// The camera handlers are attached before the cameras are first cached, so later swaps refresh
    /// the cache. The collection handler is attached before anything is added, so every item gets
    /// its Destroyed hook.
    /// </summary>
    public NotificationCenter(float distanceFOVScaleFactor, float minScale, float maxScale)
    {
        DistanceFOVScaleFactor = distanceFOVScaleFactor;
        MinScale = minScale;
        MaxScale = maxScale;

        ICameraManager cameraManager = GameRoot.Instance.CameraManager;
        cameraManager.MainCamera.ValueChanged += CameraManager_ValueChanged;
        cameraManager.GUICamera.ValueChanged += CameraManager_ValueChanged;

        NotificationObjects = new ConsciousCollection<INotificationObject>();
        NotificationObjects.CollectionChanged += NotificationObjects_CollectionChanged;
        UpdateCamerasInfo();
    }

    #region INotificationCenter implementation

    /// <summary>
    /// Each prefab must be set before its factory is called, or that factory throws GameException.
    /// </summary>
    public GameObject ElectriciNotificationPrefab { get; set; }

    public GameObject PSINotificationPrefab { get; set; }

    public GameObject BioMassNotificationPrefab { get; set; }

    public GameObject DamageNotificationPrefab { get; set; }

    public GameObject HealthNotificationPrefab { get; set; }

    public GameObject StaminaNotificationPrefab { get; set; }

    public GameObject ExhaustationNotificationPrefab { get; set; }

    public GameObject ExhaustedNotificationPrefab { get; set; }

    public GameObject AdultNotificationPrefab { get; set; }

    public GameObject WoundedNotificationPrefab { get; set; }

    public GameObject ImmuneNotificationPrefab { get; set; }

    public GameObject LocalizeNotificationPrefab { get; set; }

    public GameObject DangerNotificationPrefab { get; set; }

    /// <summary>
    /// Cached from the camera manager. Update projects and measures depth with WorldCamera and
    /// places objects with GUICamera.
    /// </summary>
    public Camera GUICamera { get; protected set; }

    public Camera WorldCamera { get; protected set; }

    /// <summary>
    /// Numerator of the Update scale: DistanceFOVScaleFactor / (viewport depth × world field of
    /// view), then clamped to [MinScale, MaxScale].
    /// </summary>
    public float DistanceFOVScaleFactor { get; set; }

    public float MinScale { get; set; }

    public float MaxScale { get; set; }

    #endregion

    /// <summary>
    /// Membership drives the Destroyed subscriptions through NotificationObjects_CollectionChanged.
    /// </summary>
    private ConsciousCollection<INotificationObject> NotificationObjects { get; set; }

    /// <summary>
    /// A change to either camera re-reads both cached cameras.
    /// </summary>
    private void CameraManager_ValueChanged(object sender, ValueChangedEventArgs<Camera> args) 
    {
        UpdateCamerasInfo();
    }

    private void UpdateCamerasInfo()
    {
        ICameraManager cameraManager = GameRoot.Instance.CameraManager;
        WorldCamera = cameraManager.MainCamera.Value;
        GUICamera = cameraManager.GUICamera.Value;
    }

    /// <summary>
    /// The show/hide factories share one pattern. A null position throws ArgumentNullException and
    /// a missing prefab throws GameException. The prefab is instantiated at the position's current
    /// Vector3 with no rotation, and the wrapper is tracked for Update and Destroyed removal. The
    /// wrapper hides itself when constructed, so the caller must show it.
    /// </summary>
    public ShowHideNotificationObject GetElectricityNotification(IVector3 notificationPos)
    {
        if (notificationPos == null)
        {
            throw new ArgumentNullException("notificationPos");
        }

        if (ElectriciNotificationPrefab == null)
        {
            throw new GameException("No prefab set for electricity notification");
        }

        GameObject notificationObject = GameObject.Instantiate(ElectriciNotificationPrefab, notificationPos.Vector3, Quaternion.identity) as GameObject;
        ShowHideNotificationObject result = new ShowHideNotificationObject(notificationObject, notificationPos);

        // Adding raises CollectionChanged, which subscribes to the wrapper's Destroyed event.
        NotificationObjects.Add(result);

        return result;
    }

    public ShowHideNotificationObject GetPSINotification(IVector3 notificationPos)
    {
        if (notificationPos == null)
        {
            throw new ArgumentNullException("notificationPos");
        }

        if (PSINotificationPrefab == null)
        {
            throw new GameException("No prefab set for PSI notification");
        }

        GameObject notificationObject = GameObject.Instantiate(PSINotificationPrefab, notificationPos.Vector3, Quaternion.identity) as GameObject;
        ShowHideNotificationObject result = new ShowHideNotificationObject(notificationObject, notificationPos);

        NotificationObjects.Add(result);

        return result;
    }

    public ShowHideNotificationObject GetBioMassNotification(IVector3 notificationPos)
    {
        if (notificationPos == null)
        {
            throw new ArgumentNullException("notificationPos");
        }

        if (BioMassNotificationPrefab == null)
        {
            throw new GameException("No prefab set for BioMass notification");
        }

        GameObject notificationObject = GameObject.Instantiate(BioMassNotificationPrefab, notificationPos.Vector3, Quaternion.identity) as GameObject;
        ShowHideNotificationObject result = new ShowHideNotificationObject(notificationObject, notificationPos);

        NotificationObjects.Add(result);

        return result;
    }

    /// <summary>
    /// The text factories differ only in wrapping the instance in a TextNotification, which writes
    /// the text into the prefab's ChangingColorTextNotificationComponent.
    /// </summary>
    public TextNotification GetDamageNotification(IVector3 notificationPos, string text)
    {
        if (notificationPos == null)
        {
            throw new ArgumentNullException("notificationPos");
        }

        if (DamageNotificationPrefab == null)
        {
            throw new GameException("No prefab set for damage notification");
        }

        GameObject notificationObject = GameObject.Instantiate(DamageNotificationPrefab, notificationPos.Vector3, Quaternion.identity) as GameObject;
        TextNotification result = new TextNotification(notificationObject, notificationPos, text);

        NotificationObjects.Add(result);

        return result;
    }

    public TextNotification GetHealthNotification(IVector3 notificationPos, string text)
    {
        if (notificationPos == null)
        {
            throw new ArgumentNullException("notificationPos");
        }

        if (HealthNotificationPrefab == null)
        {
            throw new GameException("No prefab set for health notification");
        }

        GameObject notificationObject = GameObject.Instantiate(HealthNotificationPrefab, notificationPos.Vector3, Quaternion.identity) as GameObject;
        TextNotification result = new TextNotification(notificationObject, notificationPos, text);

        NotificationObjects.Add(result);

        return result;
    }

    public TextNotification GetStaminaNotification(IVector3 notificationPos, string text)
    {
        if (notificationPos == null)
        {
            throw new ArgumentNullException("notificationPos");
        }

        if (StaminaNotificationPrefab == null)
        {
            throw new GameException("No prefab set for stamina notification");
        }

        GameObject notificationObject = GameObject.Instantiate(StaminaNotificationPrefab, notificationPos.Vector3, Quaternion.identity) as GameObject;
        TextNotification result = new TextNotification(notificationObject, notificationPos, text);

        NotificationObjects.Add(result);

        return result;
    }

    public TextNotification GetExhaustationNotification(IVector3 notificationPos, string text)
    {
        if (notificationPos == null)
        {
            throw new ArgumentNullException("notificationPos");
        }

        if (ExhaustationNotificationPrefab == null)
        {
            throw new GameException("No prefab set for exhaustation notification");
        }

        GameObject notificationObject = GameObject.Instantiate(ExhaustationNotificationPrefab, notificationPos.Vector3, Quaternion.identity) as GameObject;
        TextNotification result = new TextNotification(notificationObject, notificationPos, text);

        NotificationObjects.Add(result);

        return result;
    }

    public ShowHideNotificationObject GetExhaustedNotification(IVector3 notificationPos)
    {
        if (notificationPos == null)
        {
            throw new ArgumentNullException("notificationPos");
        }

        if (ExhaustedNotificationPrefab == null)
        {
            throw new GameException("No prefab set for exhausted notification");
        }

        GameObject notificationObject = GameObject.Instantiate(ExhaustedNotificationPrefab, notificationPos.Vector3, Quaternion.identity) as GameObject;
        ShowHideNotificationObject result = new ShowHideNotificationObject(notificationObject, notificationPos);

        NotificationObjects.Add(result);

        return result;
    }

    public ShowHideNotificationObject GetAdultNotification(IVector3 notificationPos)
    {
        if (notificationPos == null)
        {
            throw new ArgumentNullException("notificationPos");
        }

        if (AdultNotificationPrefab == null)
        {
            throw new GameException("No prefab set for adult notification");
        }

        GameObject notificationObject = GameObject.Instantiate(AdultNotificationPrefab, notificationPos.Vector3, Quaternion.identity) as GameObject;
        ShowHideNotificationObject result = new ShowHideNotificationObject(notificationObject, notificationPos);

        NotificationObjects.Add(result);

        return result;
    }

    public ShowHideNotificationObject GetWoundedNotification(IVector3 notificationPos)
    {
        if (notificationPos == null)
        {
            throw new ArgumentNullException("notificationPos");
        }

        if (WoundedNotificationPrefab == null)
        {
            throw new GameException("No prefab set for wounded notification");
        }

        GameObject notificationObject = GameObject.Instantiate(WoundedNotificationPrefab, notificationPos.Vector3, Quaternion.identity) as GameObject;
        ShowHideNotificationObject result = new ShowHideNotificationObject(notificationObject, notificationPos);

        NotificationObjects.Add(result);

        return result;
    }

    public ShowHideNotificationObject GetImmuneNotification(IVector3 notificationPos)
    {
        if (notificationPos == null)
        {
            throw new ArgumentNullException("notificationPos");
        }

        if (ImmuneNotificationPrefab == null)
        {
            throw new GameException("No prefab set for immune notification");
        }

        GameObject notificationObject = GameObject.Instantiate(ImmuneNotificationPrefab, notificationPos.Vector3, Quaternion.identity) as GameObject;
        ShowHideNotificationObject result = new ShowHideNotificationObject(notificationObject, notificationPos);

        NotificationObjects.Add(result);

        return result;
    }

    public ShowHideNotificationObject GetLocalizeNotification(IVector3 notificationPos)
    {
        if (notificationPos == null)
        {
            throw new ArgumentNullException("notificationPos");
        }

        // This factory alone also rejects a position that is not currently available, and it does
        // so before checking the prefab.
        if (!notificationPos.IsAvailable)
        {
            throw new ArgumentException("notificationPos not IsAvailable");
        }

        if (LocalizeNotificationPrefab == null)
        {
            throw new GameException("No prefab set for localize notification");
        }

        GameObject notificationObject = GameObject.Instantiate(LocalizeNotificationPrefab, notificationPos.Vector3, Quaternion.identity) as GameObject;
        ShowHideNotificationObject result = new ShowHideNotificationObject(notificationObject, notificationPos);

        NotificationObjects.Add(result);

        return result;
    }

    public ShowHideNotificationObject GetDangerNotification(IVector3 notificationPos)
    {
        if (notificationPos == null)
        {
            throw new ArgumentNullException("notificationPos");
        }

        if (DangerNotificationPrefab == null)
        {
            throw new GameException("No prefab set for danger notification");
        }

        GameObject notificationObject = GameObject.Instantiate(DangerNotificationPrefab, notificationPos.Vector3, Quaternion.identity) as GameObject;
        ShowHideNotificationObject result = new ShowHideNotificationObject(notificationObject, notificationPos);

        NotificationObjects.Add(result);

        return result;
    }

    /// <summary>
    /// Tracks a notification created elsewhere, giving it the same Destroyed hook and Update
    /// placement as factory-made ones.
    /// </summary>
    public void AddNotification(INotificationObject notificationObject)
    {
        if (notificationObject == null)
        {
            throw new ArgumentNullException("notificationObject");
        }

        NotificationObjects.Add(notificationObject);
    }

    /// <summary>
    /// Keeps Destroyed subscriptions matched to membership: subscribe on add, unsubscribe on
    /// remove, so removed items no longer call back.
    /// </summary>
    private void NotificationObjects_CollectionChanged(object sender, CollectionChangedEventArgs<INotificationObject> args)
    {
        switch (args.CollectionChangeType)
        {        
            case CollectionChangeType.Added:
                args.Item.Destroyed += INotificationObject_Destroyed;
                break;
            case CollectionChangeType.Removed:
                args.Item.Destroyed -= INotificationObject_Destroyed;
                break;
        }
    }

    private void INotificationObject_Destroyed(object sender, EventArgs args)
    {
        // Removing the item raises CollectionChanged with Removed, which detaches this handler
        // from it.
        NotificationObjects.Remove(sender as INotificationObject);
    }

    public void Update(float dTime)
    {
        foreach (INotificationObject notification in NotificationObjects)
        {
            // A notification whose position is not available is left untouched, neither moved nor
            // deactivated.
            if (notification.Position.IsAvailable)
            {
                Vector3 playerPos = notification.Position.Vector3;
                Vector3 screenPos = WorldCamera.WorldToViewportPoint(playerPos);
                // Viewport z is the distance in front of the world camera. A negative value means
                // the point is behind it, so the object is deactivated.
                float z = screenPos.z;
                if (z < 0f)
                {
                    notification.GameObject.SetActive(false);
                }
                else
                {
                    notification.GameObject.SetActive(true);
                    // Maps depth into the last unit before the GUI far plane, so nearer world
                    // objects sit closer to the GUI camera. With a world far plane of 1000, z =
                    // 100 and a GUI far plane of 10, this gives 10 - (1 - 0.1) = 9.1.
                    screenPos.z = GUICamera.farClipPlane - (1f - z / WorldCamera.farClipPlane);
                    Vector3 guiPos = GUICamera.ViewportToWorldPoint(screenPos);
                    // With factor 600, field of view 60 and z = 10, the scale is 600 / 600 = 1
                    // before clamping. z = 0 divides to infinity, which the clamp turns into
                    // MaxScale.
                    float distanceScale = DistanceFOVScaleFactor / (z * WorldCamera.fieldOfView);
                    distanceScale = Mathf.Clamp(distanceScale, MinScale, MaxScale);
                    notification.GameObject.transform.localScale = Vector3.one * distanceScale;
                    notification.GameObject.transform.position = guiPos;
                }
            }
        }
    }
}
