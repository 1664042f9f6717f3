using UnityEngine;

/// <summary>
/// Compute evaluates the need for continous collision detection. 
/// Speed of collider is compared to it's smalles bounding box dimension
/// </summary>
public class AutoCollisionDetectionModeComponent : MonoBehaviour
{
    public Collider targetCollider = null;
    public Rigidbody targetRigidbody = null;

    /// <summary>
    /// Gets or sets the sqr threshold speed.
    /// </summary>
    /// <value>
    /// The sqr threshold speed.
    /// </value>
    private float SqrThresholdSpeed
    {
        get;
        set;
    }

    #region MonoBehaviour Members   

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        if (this.targetCollider == null)
        {
            this.targetCollider = collider;
        }
        if (this.targetCollider == null)
        {
            throw new System.NullReferenceException("targetCollider");
        }

        if (this.targetRigidbody == null)
        {
            this.targetRigidbody = rigidbody;
        }
        if (this.targetRigidbody == null)
        {
            throw new System.NullReferenceException("targetRigidbody");
        }

        // Uses world-space bounds, so changing scale after Awake does not update the threshold.
        Vector3 bounds = targetCollider.bounds.size;

        // Uses the smallest dimension of the bounds.
        this.SqrThresholdSpeed = Mathf.Min(bounds.x, bounds.y, bounds.z);
        // For example, a smallest extent of 2 and a fixed step of 0.02 gives 4 / 0.02 = 200,
        // compared with the squared speed.
        this.SqrThresholdSpeed = this.SqrThresholdSpeed * this.SqrThresholdSpeed / Time.fixedDeltaTime;
    }

    /// <summary>
    /// Fixed update.
    /// </summary>
    void FixedUpdate()
    {
        if (this.targetRigidbody.velocity.sqrMagnitude >= this.SqrThresholdSpeed)
        {
            // The mode is written only when it changes, so the rigidbody is not set again for each
            // physics step.
            if (this.targetRigidbody.collisionDetectionMode != CollisionDetectionMode.Continuous)
            {
                this.targetRigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
            }
        }
        else if (this.targetRigidbody.collisionDetectionMode != CollisionDetectionMode.Discrete)
        {
            this.targetRigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
        }
    }
    #endregion
}
