/*
 * Instant replenish spell: on taking action it finds replenish targets above the colliders in
 * range and skips characters rejected by targetCharacters. It sends each target the Replenish
 * technology values, with optional inspector overrides for the health and energy ratios, then
 * destroys its object.
 */
using UnityEngine;

public class ReplenishSpellComponent : RangedSpellComponent
{
    public LayerMask targetLayer;
    public CharacterPredicatesCollection targetCharacters;

    public bool useTechnologyDataForHealthRatio = true;
    public float healthToReplenishRatio = 0.1f;
    public bool useTechnologyDataForEnergyRatio = true;
    public float energyToReplenishRatio = 0.1f;

    protected override void OnTakeAction()
    {
        base.OnTakeAction();
        
        // Get all nearby Rigidbodies
        var relationManager = GameRoot.Instance.CharactersRelationsManager;

        var currentPosition = transform.position;

        var insideRangeColliders = PhysicsUtils.OverlapSphereFix(currentPosition, range, targetLayer.value);

        for (int i = 0; i < insideRangeColliders.Length; i++)
        {
            var characterComponent = insideRangeColliders[i].transform.FindComponentUp<ICharacterComponent>();
            if (characterComponent != null && characterComponent.Character != null)
            {
                // Non-character objects bypass the predicates and can still be replenished.
                if (!targetCharacters.Result(characterComponent.Character))
                {
                    continue;
                }
            }

            var replenishSpellTargetComponent = insideRangeColliders[i].transform.FindComponentUp<ReplenishSpellTargetComponent>();
            if (replenishSpellTargetComponent != null)
            {
                var technologyData = GameRoot.Instance.TechnologyDataManager.GetTechnologyData(TechnologyName.Replenish);

                // Built per target, so each receives its own ReplenishSpellData and the overrides
                // below apply to that instance only.
                var replenishData = new ReplenishSpellData(technologyData.values);

                // With the flag off the inspector ratio replaces the technology value, e.g.
                // healthToReplenishRatio 0.1; energy follows the same rule.
                if (!useTechnologyDataForHealthRatio)
                {
                    replenishData.HealthRatioValue = healthToReplenishRatio;
                }
                if (!useTechnologyDataForEnergyRatio)
                {
                    replenishData.EnergyRatioValue = energyToReplenishRatio;
                }

                replenishSpellTargetComponent.ReplenishSpellTarget.Replenish(replenishData);
            }
        }

        // Destroy whole go
        ObjectUtils.Destroy(gameObject);
    }
}
