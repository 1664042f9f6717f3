/*
 * Ranged toggle spell: on taking action it collects each distinct character model above the
 * colliders in range, kills the living, restores the dead to full health and destroys its object.
 */
using System.Collections.Generic;
using UnityEngine;

public class KillSpellComponent : RangedSpellComponent
{
    public LayerMask targetLayer;

    protected override void OnTakeAction()
    {
        base.OnTakeAction();

        var position = transform.position;

        var insideRangeColliders = PhysicsUtils.OverlapSphereFix(position, range, targetLayer.value);

        // A set, so a model with several colliders in range is toggled once; a second toggle would
        // undo the first.
        HashSet<AnimalModelComponent> animals = new HashSet<AnimalModelComponent>();
        for (int i = 0; i < insideRangeColliders.Length; i++)
        {
            var characterComponent = insideRangeColliders[i].transform.FindComponentUp<ICharacterComponent>();
            if (characterComponent == null || characterComponent.Character == null || characterComponent.Character.CharacterModel == null)
            {
                continue;
            }

            var animal = characterComponent.Character.CharacterModel;
            if (animal != null)
            {
                animals.Add(animal);
            }
        }

        foreach (var animal in animals)
        {
            // Kill alive objects, revive dead ones
            if (animal.Health == 0)
            {
                animal.Health = animal.MaxHealth;
            }
            else
            {
                // Any nonzero health, including a partial one, drops straight to 0.
                animal.Health = 0;
            }
        }

        // Destroy whole go
        ObjectUtils.Destroy(gameObject);
    }
}
