/*
 * Destroyable notification placed at a tracked position and backed by a Unity GameObject.
 */
using UnityEngine;

public interface INotificationObject : IDestroyable, IDestroyed
{
    IVector3 Position { get; }

    GameObject GameObject { get; }
}
