/*
 * Republishes physics collision callbacks as enter, stay and exit events, and synthesizes exits
 * that the engine does not report. collidersInside holds every collider currently in contact,
 * while collidersInsideThisFrame holds those confirmed by an enter or stay since the last
 * FixedUpdate. FixedUpdate raises an exit, using a collision object with no contacts, for each
 * collider that is inside but unconfirmed, such as one destroyed while touching. It then clears
 * the per-step set.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class CollisionEventsComponent : MonoBehaviour {

    public event EventHandler<CollisionEnterEventArgs> CollisionEnter;
    public event EventHandler<CollisionExitEventArgs> CollisionExit;
    public event EventHandler<CollisionStayEventArgs> CollisionStay;

    private HashSet<Collider> collidersInside = new HashSet<Collider>();

    /// <summary>
    /// Because of this set, stay is raised at most once per collider between FixedUpdate calls.
    /// </summary>
    private HashSet<Collider> collidersInsideThisFrame = new HashSet<Collider>();

    /// <summary>
    /// A scratch set that is reused, so FixedUpdate does not build a new set on every step.
    /// </summary>
    private HashSet<Collider> exitingColliders = new HashSet<Collider>();

    private void OnCollisionEnter(Collision collisionInfo) {
        collidersInside.Add(collisionInfo.collider);
        collidersInsideThisFrame.Add(collisionInfo.collider);
        if (CollisionEnter != null) {
            CollisionEnter(this, new CollisionEnterEventArgs(new ProxyCollision(collisionInfo)));
        }
    }

    private void OnCollisionEnter(ICollision collisionInfo) {
        collidersInside.Add(collisionInfo.Collider);
        collidersInsideThisFrame.Add(collisionInfo.Collider);
        if (CollisionEnter != null) {
            CollisionEnter(this, new CollisionEnterEventArgs(collisionInfo));
        }
    }

    private void OnCollisionExit(Collision collisionInfo) {
        collidersInside.Remove(collisionInfo.collider);
        collidersInsideThisFrame.Remove(collisionInfo.collider);
        if (CollisionExit != null) {
            CollisionExit(this, new CollisionExitEventArgs(new ProxyCollision(collisionInfo)));
        }
    }

    /// <summary>
    /// FixedUpdate calls this overload for synthesized exits, so handlers get the same event type
    /// as for real exits.
    /// </summary>
    private void OnCollisionExit(ICollision collisionInfo) {
        collidersInside.Remove(collisionInfo.Collider);
        collidersInsideThisFrame.Remove(collisionInfo.Collider);
        if (CollisionExit != null) {
            CollisionExit(this, new CollisionExitEventArgs(collisionInfo));
        }
    }

    private void OnCollisionStay(Collision collisionInfo) {
        // Raises enter for contacts that began while unseen, such as after re-enabling, and
        // adds them to collidersInside.
        if (collidersInside.Add(collisionInfo.collider) && CollisionEnter != null) {
            CollisionEnter(this, new CollisionEnterEventArgs(new ProxyCollision(collisionInfo)));
        }
        // An enter earlier in the same step has already confirmed the collider, so no stay is
        // raised for it until the next step.
        if (!collidersInsideThisFrame.Contains(collisionInfo.collider)) {
            collidersInsideThisFrame.Add(collisionInfo.collider);
            if (CollisionStay != null) {
                CollisionStay(this, new CollisionStayEventArgs(new ProxyCollision(collisionInfo)));
            }
        }
    }

    private void FixedUpdate() {
        // Destroyed colliders compare equal to null in Unity and are never confirmed, so exit is
        // raised for them below.
        collidersInsideThisFrame.RemoveWhere(x => x == null);
        // Example: A and B are inside but only A was confirmed this step, so exitingColliders
        // becomes {B} and an exit is raised for B. The loop iterates a copy because
        // OnCollisionExit removes items from collidersInside.
        if (collidersInside.Count > 0) {
            exitingColliders.Clear();
            foreach (var item in collidersInside) {
                exitingColliders.Add(item);
            }
            exitingColliders.ExceptWith(collidersInsideThisFrame);

            // One collision object is reused for every exit, so its fields change after each
            // handler returns.
            var collision = new DummyCollision();
            collision.Contacts = new ContactPoint[0];
            foreach (var item in exitingColliders) {
                collision.Collider = item;
                // For a destroyed collider, the game object, rigidbody and transform are passed as
                // null.
                collision.GameObject = item != null ? item.gameObject : null;
                collision.Rigidbody = item != null ? item.rigidbody : null;
                collision.Transform = item != null ? item.transform : null;
                OnCollisionExit(collision);
            }
        }
        collidersInsideThisFrame.Clear();
    }
}
