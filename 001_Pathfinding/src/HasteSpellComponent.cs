/*
 * Ranged haste spell that works in two stages. When the action is taken, Haste technology data is
 * applied to each non-kinematic rigidbody in range that carries a haste target component, skipping
 * characters rejected by targetCharacters. OnUpdate then waits for IsActionTaken, counts
 * timeToSpawn down, spawns a ring of decoys with individual lifetimes and destroys the spell
 * object.
 */
using UnityEngine;

public class HasteSpellComponent : RangedSpellComponent
{
    public LayerMask targetLayer;
    public GameObject decoyPrefab;
    public int decoysCount = 5;
    public float decoyLifeTime = 10;
    public float decoyLifeTimeDeviation = 0.1f;
    /// <summary>
    /// Seconds until decoys spawn; OnUpdate decrements this field directly.
    /// </summary>
    public float timeToSpawn;
    public CharacterPredicatesCollection targetCharacters;

    protected override void OnTakeAction()
    {
        base.OnTakeAction();

        var technology = GameRoot.Instance.TechnologyDataManager.GetTechnologyData(TechnologyName.Haste);
        var hasteData = new HasteSpellData(technology);

        var currentPos = transform.position;
        
        var insideRangeColliders = PhysicsUtils.OverlapSphereFix(currentPos, range, targetLayer.value);
        
        for (int i = 0; i < insideRangeColliders.Length; i++)
        {
            var rigidbody = insideRangeColliders[i].rigidbody;
            if (rigidbody != null && !rigidbody.isKinematic)
            {
                var characterComponent = rigidbody.transform.FindComponentUp<ICharacterComponent>();
                // Only characters go through the predicates, so a haste target on a non-character
                // object is still affected.
                if (characterComponent != null && characterComponent.Character != null)
                {
                    if (!targetCharacters.Result(characterComponent.Character))
                    {
                        continue;
                    }
                }

                var hasteSpellTargetComponent = rigidbody.transform.FindComponentUp<HasteSpellTargetComponent>();
                if (hasteSpellTargetComponent != null)
                {
                    hasteSpellTargetComponent.HasteSpellTarget.Haste(hasteData);
                }
            }
        }
    }

    protected override void OnUpdate(float dTime)
    {
        base.OnUpdate(dTime);
        
        if (!IsActionTaken)
        {
            return;
        }

        timeToSpawn -= dTime;
        if (timeToSpawn > 0)
        {
            return;
        }

        if (decoyPrefab != null)
        {
            var currentPosition = transform.position;

            // Spawn bunch of decoys
            for (var i = 0; i < decoysCount; i++)
            {
                // Spawn every decoy in different angle
                var angle = 360.0f / decoysCount * i;
                // Angles are evenly spaced: with decoysCount 5 they are 0, 72, 144, 216 and 288
                // degrees about the world up axis.
                var quaternion = Quaternion.AngleAxis(angle, Vector3.up);

                // Spawn decoy
                var spawnedDecoy = Instantiate(decoyPrefab, currentPosition, quaternion) as GameObject;

                // Configure newly spawned decoy
                var characterComponent = spawnedDecoy.transform.FindComponentUp<ICharacterComponent>();
                if (characterComponent != null && characterComponent.Character != null)
                {
                    var enemy = characterComponent.Character;
                    enemy.CharacterModel.hasLifeTime = true;

                    // Each decoy draws its own lifetime through MathUtils.RandomDeviation from
                    // decoyLifeTime and decoyLifeTimeDeviation.
                    enemy.CharacterModel.lifeTime = MathUtils.RandomDeviation(decoyLifeTime, decoyLifeTimeDeviation);
                }
            }
        }

        // Reached once the countdown expires, with or without a decoy prefab, so the spell object
        // ends at spawn time.
        ObjectUtils.Destroy(gameObject);
    }
}
