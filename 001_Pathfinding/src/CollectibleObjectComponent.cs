/*
 * Creates the gameplay model for a collectible from its inspector settings in Awake, then ticks it
 * each frame until it reports being destroyed. Fruit, Gem and Rock models share one explosion
 * handler. That handler unsubscribes and spawns spawnPrefabOnExplode at the object's current pose.
 */
using System;

using UnityEngine;

/// <summary>
/// Builds the collectible model from collectibleType. Enum values between _FruitsBegin and _FruitsEnd are
/// treated as fruit and receive a jittered lifespan.
/// </summary>
public class CollectibleObjectComponent: MonoBehaviour {
    public CollectibleType collectibleType;
    /// <summary>
    /// Base fruit lifespan; Awake passes it with lifespanDeviation to MathUtils.RandomDeviation.
    /// </summary>
    public float lifespan;
    public float lifespanDeviation = 0.1f;
    public int fruitValue;
    public int fruitSmell;
    public bool burnable = true;
    public GameObject spawnPrefabOnExplode;
    public int gemValue;
    public int rockValue;

    public ICollectibleObject CollectibleObject {
        get;
        protected set;
    }

    void Awake() {
        // Both bounds are exclusive, so _FruitsBegin and _FruitsEnd themselves build no model.
        if (this.collectibleType > CollectibleType._FruitsBegin && this.collectibleType < CollectibleType._FruitsEnd) {
            Fruit fruit = new Fruit(collectibleType, rigidbody, MathUtils.RandomDeviation(lifespan, lifespanDeviation), fruitValue, fruitSmell, burnable);
            this.CollectibleObject = fruit;
            fruit.Exploded += CollectibleObject_Exploaded;
        }

        // Gem and Rock take their fixed values from gemValue and rockValue.
        if (this.collectibleType == CollectibleType.Gem) {
            Gem gem = new Gem(collectibleType, rigidbody, gemValue);
            this.CollectibleObject = gem;
            gem.Exploded += CollectibleObject_Exploaded;
        }

        if (this.collectibleType == CollectibleType.Rock) {
            Rock rock = new Rock(collectibleType, rigidbody, rockValue);
            this.CollectibleObject = rock;
            rock.Exploded += CollectibleObject_Exploaded;
        }
    }

    private void CollectibleObject_Exploaded(object sender, EventArgs args) {
        // The handler is shared, so the sender is cast to each model type to unsubscribe from the
        // right event.
        Fruit fruit = sender as Fruit;
        if (fruit != null) {
            fruit.Exploded -= CollectibleObject_Exploaded; ;
        }

        Gem gem = sender as Gem;
        if (gem != null) {
            gem.Exploded -= CollectibleObject_Exploaded; ;
        }

        Rock rock = sender as Rock;
        if (rock != null) {
            rock.Exploded -= CollectibleObject_Exploaded; ;
        }

        // Spawned whichever model exploded, at this component's position and rotation at that
        // moment.
        if (spawnPrefabOnExplode != null) {
            Transform trans = transform;
            UnityEngine.Object.Instantiate(spawnPrefabOnExplode, trans.position, trans.rotation);
        }
    }

    /// <summary>
    /// Does nothing when Awake created no model. For any other type CollectibleObject stays null.
    /// </summary>
    void Update() {
        if (CollectibleObject != null && !CollectibleObject.IsDestroyed) {
            CollectibleObject.Update(Time.deltaTime);
        }
    }
}
