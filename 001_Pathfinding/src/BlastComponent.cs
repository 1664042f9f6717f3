/*
 * Sets off one blast at this object's position, either in Start or in OnDestroy if Start never
 * ran. It finds colliders on the target layers within range. It damages each
 * BlastSpellTargetComponent found above those colliders once, with damage falling off by distance.
 * It pushes non-kinematic rigidbodies, except those of targets whose Blast call returned true. The
 * Exploded flag stops a second blast, including the OnDestroy that autoDestroy itself triggers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// <para>Component creating a blast</para>
/// </summary>
public class BlastComponent : MonoBehaviour
{
    #region Public fields

    public int explosionMinDamage;
    public LayerMask targetLayer;
    public bool autoDestroy;
    public float upwardModifier = 2.0f;
    public float explosionForce = 10.0f;
    public int explosionMaxDamage = 10;
    public float range = 4.0f;
    public AnimationCurve forceRatioFromMass = AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 1.0f);

    #endregion

    #region Private properties

    /// <summary>
    /// Set at the very start of Explode, so the OnDestroy caused by autoDestroy sees it and does
    /// not explode again.
    /// </summary>
    private bool Exploded { get; set; }

    #endregion

    #region MonoBehaviour

    private void Start()
    {
        this.Explode();
    }

    private void OnDestroy()
    {
        // Covers objects destroyed before Start ran, so each blast object still explodes exactly
        // once.
        if(this.Exploded == false)
        {
            this.Explode();
        }
    }

    #endregion

    #region Private methods

    private void Explode()
    {
        this.Exploded = true;
        Vector3 explosionPosition = this.transform.position;

        BlastSpellData blastSpellData = new BlastSpellData();
        blastSpellData.Force = this.explosionForce;
        blastSpellData.Position = explosionPosition;
        blastSpellData.Range = this.range;
        blastSpellData.UpwardModifier = this.upwardModifier;
        // One data object is shared by all targets; only Damage is rewritten before each Blast
        // call.
        blastSpellData.Damage = 0;

        List<BlastSpellTargetComponent> blastedObjects = new List<BlastSpellTargetComponent>();
        List<BlastSpellTargetComponent> immuneObjects = new List<BlastSpellTargetComponent>();

        Collider[] colliders = PhysicsUtils.OverlapSphereFix(explosionPosition, this.range, this.targetLayer.value);
        for (int i = 0; i < colliders.Length; i++)
        {
            Rigidbody rigidbody = colliders[i].rigidbody;
            Vector3 colliderPos = rigidbody != null ? rigidbody.position : colliders[i].transform.position;

            BlastSpellTargetComponent blastImmuneComponent = ObjectUtils.FindComponentUp<BlastSpellTargetComponent>(colliders[i].transform);
                
            // Colliders with no target component always get force; later colliders of a target
            // already listed as immune get none.
            bool addExplosionForce = blastImmuneComponent == null || !immuneObjects.Contains(blastImmuneComponent);
            // A target with several colliders is damaged only once; its other colliders still get
            // force unless Blast returned true.
            if (blastImmuneComponent != null && !blastedObjects.Contains(blastImmuneComponent))
            {
                blastedObjects.Add(blastImmuneComponent);

                // Example: range 4, distance 1 gives 0.75; with min 0 and max 10 damage is 7.5.
                // Distances at or past range clamp to 0, giving minimum damage.
                float distancePer = Mathf.Clamp01(1.0f - (explosionPosition - colliderPos).magnitude / this.range);
                float damage = distancePer * (this.explosionMaxDamage - this.explosionMinDamage) + this.explosionMinDamage;
                blastSpellData.Damage = damage;
                addExplosionForce = !blastImmuneComponent.BlastSpellTarget.Blast(blastSpellData);
                if (!addExplosionForce)
                {
                    immuneObjects.Add(blastImmuneComponent);
                }
            }

            if (addExplosionForce && rigidbody != null && !rigidbody.isKinematic)
            {
                // The force is scaled by the curve value at this body's mass; the default curve
                // gives 1 at masses 0 and 1.
                float forceRatio = this.forceRatioFromMass.Evaluate(rigidbody.mass);
                rigidbody.AddExplosionForce(this.explosionForce * forceRatio, explosionPosition, this.range, this.upwardModifier);
            }
        }

        if (this.autoDestroy)
        {
            ObjectUtils.Destroy(this.gameObject);
        }
    }

    #endregion
}
