/*
 * ICollision implementation whose properties are all plain settable values, filled in by hand
 * instead of read from a Unity Collision.
 */
using UnityEngine;

public class DummyCollision : ICollision
{
    public DummyCollision(){}

    public Collider Collider { get; set; }

    public ContactPoint[] Contacts { get; set; }

    public GameObject GameObject { get; set; }

    public Vector3 RelativeVelocity { get; set; }

    public Rigidbody Rigidbody { get; set; }

    public Transform Transform { get; set; }
}
