/*
 * Each physics step, moves the transform along direction at the speed the velocity curve gives for
 * the time since the component started.
 */
using UnityEngine;

public class MoveTransformByVelocityComponent : MonoBehaviour {

    public AnimationCurve velocity = AnimationCurve.Linear(0.0f, 0.0f, 5.0f, 5.0f);

    public Vector3 direction = Vector3.forward;

    public bool worldSpace = true;

    private float CurrentTime { get; set; }

    private void FixedUpdate() {

        float dTime = Time.fixedDeltaTime;

        CurrentTime += dTime;

        if(worldSpace) {
            transform.position += direction * velocity.Evaluate(CurrentTime) * dTime;
        }
        else {
            // In local mode, direction is turned by the transform's current rotation, so the
            // movement follows the object as it turns.
            transform.position += (transform.rotation * direction) * velocity.Evaluate(CurrentTime) * dTime;
        }
    }
}
