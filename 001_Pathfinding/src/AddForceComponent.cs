/*
 * Pushes a rigidbody with a configured force and torque. Each one is applied once in Start, or
 * every fixed step when its continuous flag is set. The body falls back to the object's own
 * rigidbody, and Start throws if there is none. FixedUpdate relies on that check having passed.
 */
using System;
using UnityEngine;

/// <summary>
/// Add force to the attached rigidbody component
/// </summary>
public class AddForceComponent : MonoBehaviour
{

    public Rigidbody body = null;
    public Vector3 force = default(Vector3);
    public bool continousForce = false;
    public bool relativeForce = false;
    public ForceMode forceMode = ForceMode.VelocityChange;

    public Vector3 torque = default(Vector3);
    public bool continousTorque = false;
    public bool relativeTorque = false;
    public ForceMode torqueMode = ForceMode.VelocityChange;

    #region MonoBehaviour Members

    #region Private

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        // Check for null
        if (this.body == null)
        {
            // An assigned body takes precedence; the attached rigidbody is used only when none is
            // set.
            this.body = this.rigidbody;
        }

        if (this.body == null)
        {
            throw new NullReferenceException("no body selected and no rigidbody on object");
        }

        // One-shot force is applied here; continuous force is left to FixedUpdate, so it is never
        // applied twice.
        if (!continousForce)
        {
            this.AddForce();
        }

        if (!continousTorque)
        {
            this.AddTorque();
        }
    }

    /// <summary>
    /// Fixed update.
    /// </summary>
    void FixedUpdate()
    {
        // Continuous forces are added per physics step, so their effect over time scales with the
        // fixed timestep.
        if (continousForce)
        {
            this.AddForce();            
        }

        if (continousTorque)
        {
            this.AddTorque();            
        }
    }
    #endregion
    #endregion

    #region Private Methods

    /// <summary>
    /// Adds the force.
    /// </summary>
    private void AddForce()
    {
        // Relative force is interpreted in the body's local axes; otherwise it uses world axes.
        if (relativeForce)
        {
            this.body.AddRelativeForce(force, forceMode);
        }
        else
        {
            this.body.AddForce(force, forceMode);
        }
    }

    /// <summary>
    /// Adds the torque.
    /// </summary>
    private void AddTorque()
    {
        if (relativeTorque)
        {
            this.body.AddRelativeTorque(torque, torqueMode);
        }
        else
        {
            this.body.AddTorque(torque, torqueMode);
        }
    }
    #endregion
}
