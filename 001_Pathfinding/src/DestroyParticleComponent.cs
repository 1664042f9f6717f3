/*
 * Destroys a root object once its particle system has died out, or, if checkEmmisionFinished is
 * set, once emission is finished and no particles remain. The checks run in LateUpdate, either
 * every frame or throttled by an Interval that starts at a random offset.
 */
using UnityEngine;

public class DestroyParticleComponent : MonoBehaviour {

    public Transform rootObject;

    public ParticleSystem particleSystemObserved;

    public bool checkEmmisionFinished;

    public bool checkIsAlive = true;

    public bool emmisionMustBeDisabled = true;

    public float checkIntervalTime;

    private Interval CheckInterval {
        get;
        set;
    }

    void Awake() {
        if (rootObject == null) {
            rootObject = transform;
        }
        if (particleSystemObserved == null) {
            particleSystemObserved = particleSystem;
        }
        if (checkIntervalTime > 0f) {
            CheckInterval = new Interval(checkIntervalTime);
            // The countdown starts at a random point between zero and the full interval.
            CheckInterval.CurrentTimeLeft = Random.value * checkIntervalTime;
        }
    }

    void Start() {
        // At least one of the two checks must be enabled; otherwise nothing would ever destroy the
        // object.
        if(!(checkIsAlive || checkEmmisionFinished)) {
            throw new GameException("checkIsAlive or checkEmmisionFinished must be != false");
        }
    }

    void LateUpdate() {
        // Checks are skipped on frames where the interval's Update returns zero.
        if (CheckInterval != null && CheckInterval.Update(Time.deltaTime) == 0) {
            return;
        }
        // IsAlive(true) also takes child particle systems into account.
        if (checkIsAlive && !particleSystemObserved.IsAlive(true)) {
            rootObject.gameObject.Destroy();
        }
        if (checkEmmisionFinished) {
           // While emission is still enabled and emmisionMustBeDisabled is set, the particle count
           // is not checked.
           if (emmisionMustBeDisabled && particleSystemObserved.enableEmission) return;
           if (particleSystemObserved.particleCount == 0) {
               rootObject.gameObject.Destroy();
           }
        }
    }
}
