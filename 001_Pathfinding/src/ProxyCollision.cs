/*
 * Adapts a Unity Collision to ICollision. Each property read is forwarded to the wrapped object,
 * which is fixed at construction and cannot be null.
 */
using System;

using UnityEngine;

public class ProxyCollision : ICollision
{
    public ProxyCollision(Collision collisionInfo)
    {
        // Rejecting null here lets every getter below dereference CollisionInfo without its own
        // check.
        if (collisionInfo == null)
        {
            throw new ArgumentNullException("collisionInfo");
        }
      
        CollisionInfo = collisionInfo;
    }

    private Collision CollisionInfo { get; set; }

    public Collider Collider
    {
        get
        {
            return CollisionInfo.collider;
        }
    }

    public ContactPoint[] Contacts
    {
        get
        {
            return CollisionInfo.contacts;
        }
    }

    public GameObject GameObject
    {
        get
        {
            return CollisionInfo.gameObject;
        }
    }

    public Vector3 RelativeVelocity
    {
        get
        {
            return CollisionInfo.relativeVelocity;
        }
    }

    public Rigidbody Rigidbody
    {
        get
        {
            return CollisionInfo.rigidbody;
        }
    }

    public Transform Transform
    {
        get
        {
            return CollisionInfo.transform;
        }
    }
}
