/*
 * Pushes rigidbodies inside a trigger along a vector field. Each fixed step it samples the field
 * at every non-kinematic body inside and scales each axis separately: by one multiplier when that
 * axis opposes the body's velocity, and by the other otherwise. The result is added as a force.
 * Start throws if either reference is missing.
 */
using UnityEngine;

/// <summary>
/// Applies force to rigidbodies that are inside
/// TriggerEvents collider
/// </summary>
public class AddForceInVectorFieldComponent : MonoBehaviour
{
    public TriggerEventsComponent triggerComponent = null;
    public IVectorFieldComponent vectorField = null;

    public ForceMode forceMode = ForceMode.VelocityChange;
    /// <summary>
    /// Speed multiplier of colliders when
    /// velocity.x and force.x have same direction 
    /// </summary>
    public float sameDirectionMultiplier = .5f;
    /// <summary>
    /// Speed multiplier of colliders when
    /// velocity.x and force.x have opossite direction 
    /// </summary>
    public float oposingDirectionMultiplier = 2f;

    #region MonoBehaviour Members

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        if (this.triggerComponent == null)
        {
            throw new System.NullReferenceException("triggerComponent");
        }

        if (this.vectorField == null)
        {
            throw new System.NullReferenceException("vectorField");
        }
    }

    /// <summary>
    /// Fixed update.
    /// </summary>
    void FixedUpdate()
    {
        // The colliders come fresh from the trigger each step, so bodies that leave stop receiving
        // force.
        Collider[] collidersInside = this.triggerComponent.GetCollidersInside();

        foreach (Collider collider in collidersInside)
        {
            Rigidbody body = collider.rigidbody;
            // Kinematic bodies and colliders without a rigidbody are skipped.
            if (body != null && !body.isKinematic)
            {
                Vector3 additionalForce = this.vectorField.GetVectorAtPoint(body.position);
                Vector3 bodyVelocity = body.velocity;

                // A negative product means opposite signs. Force x 4 with velocity x -2 gives -8,
                // so it becomes 4 × 2 = 8. With velocity x 0 the product is 0, and the
                // same-direction multiplier gives 4 × 0.5 = 2.
                if (additionalForce.x * bodyVelocity.x < 0)
                {
                    additionalForce.x *= this.oposingDirectionMultiplier;
                }
                else
	            {
		            additionalForce.x *= this.sameDirectionMultiplier;
	            }
                
                // The same per-axis rule applies to y, not only x.
                if (additionalForce.y * bodyVelocity.y < 0)
                {
                    additionalForce.y *= this.oposingDirectionMultiplier;
                }
                else
	            {
		            additionalForce.y *= this.sameDirectionMultiplier;
	            }

                // The same rule applies to z.
                if (additionalForce.z * bodyVelocity.z < 0)
                {
                    additionalForce.z *= this.oposingDirectionMultiplier;
                }
                else
	            {
		            additionalForce.z *= this.sameDirectionMultiplier;
	            }

                body.AddForce(additionalForce, this.forceMode);
            }
        }
    }
    #endregion
}
