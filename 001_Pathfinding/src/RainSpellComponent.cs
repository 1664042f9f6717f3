/*
 * Growth-over-time spell. OnTakeAction fixes the per-second rate and the first target set. After
 * the action, every OnUpdate feeds frame-scaled growth to each growth target in range, rescans the
 * sphere each interval seconds, and destroys the object once duration runs out.
 */
using System.Collections.Generic;
using UnityEngine;

public class RainSpellComponent : RangedSpellComponent
{
    public LayerMask targetLayer;

    public float spellStrength = 5;
    public float duration = 1;
    public float interval = 0.5f;

    /// <summary>
    /// Growth per second, e.g. strength 5 over duration 1 gives 5, so roughly spellStrength is
    /// applied in total.
    /// </summary>
    float growthSpeed;
    float CurrentIntervalTime { get; set; }

    HashSet<GrowthSpellTargetComponent> targets;


    protected override void OnTakeAction()
    {
        base.OnTakeAction();
        
        growthSpeed = spellStrength / duration;

        // Grab all targets intersecting with spell sphere
        CurrentIntervalTime = interval;
        targets = GetUniqueSpellTargetsInRange();
    }

    HashSet<GrowthSpellTargetComponent> GetUniqueSpellTargetsInRange()
    {
        var insideRangeColliders = PhysicsUtils.OverlapSphereFix(transform.position, range, targetLayer.value);

        var newTargets = new HashSet<GrowthSpellTargetComponent>();
        for (int i = 0; i < insideRangeColliders.Length; i++)
        {
            var growthSpellTargetComponent = insideRangeColliders[i].transform.FindComponentUp<GrowthSpellTargetComponent>();
            if (growthSpellTargetComponent != null)
            {
                newTargets.Add(growthSpellTargetComponent);
            }
        }

        return newTargets;
    }

    protected override void OnUpdate(float dTime)
    {
        base.OnUpdate(dTime);

        if (!IsActionTaken)
        {
            return;
        }
        
        // Refresh targets every interval
        CurrentIntervalTime -= dTime;
        if (CurrentIntervalTime < 0)
        {
            // Grab all targets intersecting with spell sphere
            targets = GetUniqueSpellTargetsInRange();

            CurrentIntervalTime = interval;
        }

        // Scaled by frame time, e.g. rate 5 and dTime 0.02 give 0.1 this frame.
        var growthData = new GrowthSpellData(new float[] { growthSpeed*dTime });
        
        // Affect all targets with special data stored in spell component
        duration -= dTime;
        foreach (var target in targets)
        {
            // Unity's overloaded equality makes destroyed components compare equal to null, so
            // targets destroyed since the last scan are skipped.
            if (target == null)
            {
                continue;
            }

            target.GrowthSpellTarget.Growth(growthData);
        }

        // When duration runs out we stop affecting targets and destroy the effect
        if (duration < 0)
        {
            // duration is consumed in place, so the countdown starts from the configured value
            // when the action is taken.
            ObjectUtils.Destroy(gameObject);
        }
    }
}
