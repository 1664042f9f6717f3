/*
 * Instant slow spell: on taking action it gathers distinct slow targets from rigidbodies in range,
 * skipping characters rejected by the predicates. It then applies Slow technology data to each
 * target once and destroys its object.
 */
using System.Collections.Generic;
using UnityEngine;

public class SlowSpellComponent : RangedSpellComponent
{
    public LayerMask targetLayer;
    public CharacterPredicatesCollection targets;

    protected override void OnTakeAction()
    {
        base.OnTakeAction();
        
        // Get technology data to fill slowData
        var technology = GameRoot.Instance.TechnologyDataManager.GetTechnologyData(TechnologyName.Slow);
        var slowData = new SlowSpellData(technology);

        var position = transform.position;

        // A set, so an object with several colliders in range is slowed once rather than once per
        // collider.
        var slowTargets = new HashSet<SlowSpellTargetComponent>();

        var insideRangeColliders = PhysicsUtils.OverlapSphereFix(position, range, targetLayer.value);
        
        for (int i = 0; i < insideRangeColliders.Length; i++)
        {
            var rigidbody = insideRangeColliders[i].rigidbody;
            // Colliders without a rigidbody are ignored.
            if (rigidbody != null)
            {
                var characterComponent = rigidbody.transform.FindComponentUp<ICharacterComponent>();
                // Non-character objects bypass the predicates and can still be slowed.
                if (characterComponent != null && characterComponent.Character != null)
                {
                    if (!targets.Result(characterComponent.Character))
                    {
                        continue;
                    }
                }

                var slowSpellTargetComponent = rigidbody.transform.FindComponentUp<SlowSpellTargetComponent>();
                if (slowSpellTargetComponent != null)
                {
                    slowTargets.Add(slowSpellTargetComponent);
                }
            }
        }

        foreach (var slowSpellTargetComponent in slowTargets)
        {
            slowSpellTargetComponent.SlowSpellTarget.Slow(slowData);
        }

        // Destroy whole go
        ObjectUtils.Destroy(gameObject);
    }
}
