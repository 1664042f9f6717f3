/*
 * In Awake, collects each distinct BurnSpellTargetComponent above the colliders on the target
 * layers within range. It calls Burn on each one with a single shared BurnSpellData and a fear
 * position. With fearAtTheBackOfVictim the fear point lies behind the target in its local space;
 * otherwise it is this object's position. The object can then destroy itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class IncinerationComponent : MonoBehaviour
{
    #region Public fields

    public float range = 3.0f;
    public LayerMask targetLayer;
    public float degenerationStrength = 5.0f;
    public float damagePerSecond = 2.0f;
    public float incinerationDuration = 5.0f;
    public float burningEffectDuration = 1.0f;
    public bool autoDestroy;
    public bool fearAtTheBackOfVictim;

    #endregion

    #region MonoBehaviour

    private void Awake()
    {
        // Values are passed in the order degeneration strength, damage per second, incineration
        // duration.
        BurnSpellData burnSpellData = new BurnSpellData(new float[] { this.degenerationStrength, this.damagePerSecond, this.incinerationDuration }, this.burningEffectDuration);
        
        // A set, so a target owning several colliders burns only once.
        HashSet<BurnSpellTargetComponent> targetComponents = new HashSet<BurnSpellTargetComponent>();
        Collider[] colliders = PhysicsUtils.OverlapSphereFix(this.transform.position, this.range, this.targetLayer.value);
        foreach (Collider c in colliders)
        {
            BurnSpellTargetComponent target = ObjectUtils.FindComponentUp<BurnSpellTargetComponent>(c.transform);
            if (target != null)
            {
                targetComponents.Add(target);
            }
        }

        foreach (BurnSpellTargetComponent target in targetComponents)
        {
            if(target != null)
            {
                IVector3 fearPosition;
                if (this.fearAtTheBackOfVictim)
                {
                    // One unit along the target's local back axis, measured from the target's
                    // transform.
                    IVector3 targetBehind = new Vector3TransformWithShift(target.transform, TransformVectorSpace.global, Vector3.back, TransformVectorSpace.local);
                    fearPosition = targetBehind;
                }
                else
                {
                    // Fixed at the position this object has now.
                    fearPosition = new Vector3Wrapper(this.transform.position);
                }
                target.BurnSpellTarget.Burn(burnSpellData, fearPosition);
            }
        }	
        
        if (this.autoDestroy)
        {
            ObjectUtils.Destroy(this.gameObject);
        }

	}

    #endregion
}
