/*
 * Drags an attached rigidbody toward a point offset in this object's local space, so a carried
 * body follows its carrier. Attaching replaces any previous body; detaching, which also runs on
 * destroy, wakes the body so physics resumes for it.
 */
using UnityEngine;

public class CarryLinkComponent : MonoBehaviour, IRigidbodyLink {
    public Vector3 relativeChildPosition = Vector3.up * 1.5f + Vector3.forward;

    public Rigidbody AttachedBody { get; protected set; }

    public bool IsChildBodyAttached { get { return this.AttachedBody != null; } }

    public new Transform Transform { get; set; }

    private void Awake() {
        this.Transform = this.transform;
    }

    private void FixedUpdate() {
        if(this.AttachedBody != null) {
            var childPosition = this.AttachedBody.position;
            var parentPosition = Transform.TransformPoint(this.relativeChildPosition);
            // Spherical interpolation by twice the fixed step, e.g. 0.04 at a 0.02 s step, aims at
            // a point only a small way toward the target each tick.
            var lerpedPosition = Vector3.Slerp(childPosition, parentPosition, Time.fixedDeltaTime * 2);

            this.AttachedBody.AddForce(PhysicsUtils.CalculateForce(this.AttachedBody.mass, this.AttachedBody.velocity, lerpedPosition, childPosition, Time.fixedDeltaTime));
        }
    }

    public void AttachChildBody(Rigidbody body) {
        this.DetachChildBody();
        this.AttachedBody = body;
    }

    public void DetachChildBody() {
        if(this.AttachedBody == null) {
            return;
        }

        this.AttachedBody.WakeUp();
        this.AttachedBody = null;
    }

    private void OnDestroy() {
        this.DetachChildBody();
    }
}
