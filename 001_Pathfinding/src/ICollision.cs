/*
 * Collision details: collider, contact points, game object, relative velocity, rigidbody and
 * transform.
 */
using UnityEngine;
public interface ICollision
{
    Collider Collider { get; }
    ContactPoint[] Contacts { get; }
    GameObject GameObject { get; }
    Vector3 RelativeVelocity { get; }
    Rigidbody Rigidbody { get; }
    Transform Transform { get; }
}
