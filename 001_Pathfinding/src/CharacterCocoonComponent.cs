/*
 * Hatches a cocoon once: it schedules the spawn prefab through the task manager after a delay,
 * instantiates a collision effect immediately, and destroys the cocoon object after its own delay.
 * Hatching is triggered by a character passing activationTargets entering the trigger, by any
 * collision when no trigger is assigned, or by a randomized fallback countdown.
 */
using UnityEngine;

public class CharacterCocoonComponent : MonoBehaviour {
    public GameObject objectSpawnPrefab;
    public float objectSpawnDelay;

    public GameObject collisionEffectPrefab;

    public float cocoonDestroyDelay;
    public Transform gameObjectToDestroyOnSpawn;

    public TriggerEventsComponent trigger;
    public CharacterPredicatesCollection activationTargets;

    public float fallbackHatchTime = 60.0f;
    public float fallbackHatchTimeDeviation = 0.1f;
    private bool hatched;

    private float CurrentFallbackHatchTimeCountdown { get; set; }

    private void Awake() {
        if(this.trigger != null) {
            this.trigger.TriggerEnter += Trigger_TriggerEnter;
        }

        // Without an explicit target, hatching destroys this cocoon's own game object.
        if(this.gameObjectToDestroyOnSpawn == null) {
            this.gameObjectToDestroyOnSpawn = this.transform;
        }

        this.CurrentFallbackHatchTimeCountdown = MathUtils.RandomDeviation(this.fallbackHatchTime, this.fallbackHatchTimeDeviation);
    }

    private void OnCollisionEnter(Collision collisionInfo) {
        // When a trigger exists, collisions are ignored and only qualifying characters entering
        // the trigger can hatch it.
        if(this.trigger != null) {
            return;
        }

        this.Hatch();
    }

    private void Trigger_TriggerEnter(object sender, TriggerEnterEventArgs args) {
        var characterComponent = ObjectUtils.FindComponentUp<ICharacterComponent>(args.Other.transform);
        if(characterComponent != null && characterComponent.Character != null && this.activationTargets.Result(characterComponent.Character)) {
            this.Hatch();
        }
    }

    private void Update() {
        if(Time.deltaTime == 0)
            return;

        this.CurrentFallbackHatchTimeCountdown -= Time.deltaTime;
        if(this.CurrentFallbackHatchTimeCountdown <= 0)
            this.Hatch();
    }

    private void Hatch() {
        // The flag turns later triggers, collisions and countdown expiries into no-ops after the
        // first hatch.
        if(this.hatched) {
            return;
        }
        this.hatched = true;

        // The pose is captured once so both the delayed spawn and the effect use where the cocoon
        // stood at hatch time.
        var tempPosition = this.transform.position;
        var tempRotation = this.transform.rotation;


        GameRoot.Instance.TaskManager.Add(new InstantiateTask(this.objectSpawnPrefab, tempPosition, tempRotation, this.objectSpawnDelay));

        Object.Instantiate(this.collisionEffectPrefab, tempPosition, tempRotation);

        if(this.gameObjectToDestroyOnSpawn != null) {
            GameObject.Destroy(this.gameObjectToDestroyOnSpawn.gameObject, this.cocoonDestroyDelay);
        }
    }
}
