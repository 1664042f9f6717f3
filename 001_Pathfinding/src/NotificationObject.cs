/*
 * Base wrapper that pairs a notification's game object with its world position and destroys that
 * game object when the wrapper itself is destroyed.
 */
using System;
using UnityEngine;

public class NotificationObject : Destroyable, INotificationObject
{
    public NotificationObject(GameObject gameObject, IVector3 position)
    {
        if (gameObject == null)
        {
            throw new ArgumentNullException("gameObject");
        }

        if (position == null)
        {
            throw new ArgumentNullException("position");
        }

        GameObject = gameObject;
        Position = position;
        DestroyableObjectComponent.AddToTarget(GameObject, this);
    }

    #region INotificationObject implementation

    public IVector3 Position { get; protected set; }

    public GameObject GameObject { get; protected set; }

    #endregion

    protected override void OnDestroy()
    {
        // Runs the base destroy logic first, then destroys the Unity object.
        base.OnDestroy();
        UnityEngine.Object.Destroy(GameObject);
    }
}
