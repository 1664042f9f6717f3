using UnityEngine;

/// <summary>
/// Add the explosion force to the rigidbody
/// </summary>
public class AddExplosionForceComponent : MonoBehaviour
{
    public Transform explosionCenter = null;
    public float explosionForce = 10.0f;
    public float explosionRadius = 0.0f;

    public Rigidbody targetbody = null;
    public ForceMode forceMode = ForceMode.VelocityChange;
    public float upwardModifier = 0.0f;

    #region MonoBehaviour Members

    #region Private

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        if (this.targetbody == null)
        {
            // Falls back to a rigidbody on the same object when none is assigned.
            this.targetbody = this.rigidbody;
        }
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        // Without a centre no force is applied, and no error is raised.
        if (this.explosionCenter != null)
        {
            this.targetbody.AddExplosionForce(
                this.explosionForce, this.explosionCenter.position,
                this.explosionRadius, this.upwardModifier, this.forceMode);
        }
    }
    #endregion
    #endregion
}
