/*
 * Attachment point for one child rigidbody, exposing its own transform.
 */
using UnityEngine;

public interface IRigidbodyLink
{
    Rigidbody AttachedBody { get; }
    bool IsChildBodyAttached { get; }

    void AttachChildBody(Rigidbody body);
    void DetachChildBody();

    Transform Transform { get; }
}
