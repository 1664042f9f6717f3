/*
 * Swallows whatever enters its trigger and turns characters and fruit into a spendable value. It
 * spends that value on spitting prefabs back out at a fixed refresh rate. Trigger_TriggerEnter
 * adds to CurrentGetheredValue and destroys what it swallowed; Update polls RefreshInterval and
 * lets BlackHoleSpitIfPossible buy the dearest affordable spit object. Objects carrying
 * BlackHoleObjectComponent feed a separate ValueObject whose change handler speeds up the
 * periodical effect. When that value reaches blackHoleObjectsTargetValue, the black hole activates
 * its closing objects and destroys itself. Bodies it spits are kept in SpittedBodies so the
 * trigger does not swallow them straight back.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlackHoleComponent : MonoBehaviour {
    [Serializable]
    public class SpitObject {
        public GameObject prefab;
        public float valueCost;
    }

    public TriggerEventsComponent trigger;
    public SpitObject[] spitObjects;

    public float healthValueMultiplier = 1.0f;
    public float attackValueMultiplier = 1.0f;
    public float calloriesValueMultiplier = 1.0f;

    public float refreshTime = 10.0f;

    public float spitInitialVelocityMin = 20.0f;
    public float spitInitialVelocityMax = 20.0f;
    public Vector3 spitDirection = Vector3.up;
    public float spitAngleMin = 30.0f;
    public float spitAngleMax = 45.0f;

    public GameObject blackHoleObjectSwallowingEffect;

    public float blackHoleObjectsTargetValue = 10.0f;
    public GameObjectsActivation activateOnBlackHoleClosing;

    public GameObject periodicalEffectPrefab;
    public Transform periodicalEffectSpawnPosition;
    /// <summary>
    /// Maps progress toward blackHoleObjectsTargetValue (0 to 1) to the periodical effect interval;
    /// the default falls from 10 at no progress to 1 at the target.
    /// </summary>
    public AnimationCurve periodicalEffectIntervalCurve = AnimationCurve.Linear(0.0f, 10.0f, 1.0f, 1.0f);

    /// <summary>
    /// Value from swallowed characters and fruit not yet spent; BlackHoleSpitIfPossible subtracts
    /// the cost of each spit.
    /// </summary>
    private float CurrentGetheredValue {
        get;
        set;
    }

    /// <summary>
    /// Sum of swallowed BlackHoleObjectComponent values; unlike CurrentGetheredValue it is never
    /// spent, and it only drives the periodical effect and closing.
    /// </summary>
    private ValueObject<float> BlackHoleObjectsCurrentValue {
        get;
        set;
    }

    private Interval RefreshInterval {
        get;
        set;
    }

    /// <summary>
    /// Spat-out rigidbodies still tracked; Trigger_TriggerEnter skips contacts from these, and
    /// Update drops entries whose objects were destroyed.
    /// </summary>
    private List<Rigidbody> SpittedBodies {
        get;
        set;
    }

    private Interval PeriodicalEffectInterval {
        get;
        set;
    }

    private void Awake() {
        BlackHoleObjectsCurrentValue = new ValueObject<float>(this, false);
        BlackHoleObjectsCurrentValue.ValueChanged += BlackHoleObjectsCurrentValue_ValueChanged;

        // Starts at the curve value for zero progress, before any black hole object has been
        // swallowed.
        PeriodicalEffectInterval = new Interval(periodicalEffectIntervalCurve.Evaluate(0.0f));
        
        // Ascending order by valueCost lets BlackHoleSpitIfPossible walk from the end to find the
        // dearest affordable entry.
        Array.Sort(spitObjects, (x, y) => Comparer<float>.Default.Compare(x.valueCost, y.valueCost));
        SpittedBodies = new List<Rigidbody>();

        RefreshInterval = new Interval(refreshTime);

        if (trigger == null) {
            throw new NullReferenceException("trigger");
        }
        trigger.TriggerEnter += Trigger_TriggerEnter;
        trigger.TriggerEnter += Trigger_TriggerExit;
    }

    private void Start() {
        // Effects fall back to this object's own transform when no spawn point is set.
        if (periodicalEffectSpawnPosition == null) {
            periodicalEffectSpawnPosition = transform;
        }
    }

    /// <summary>
    /// Contributions add up independently: a character adds MaxHealth * healthValueMultiplier +
    /// AttackDamage * attackValueMultiplier, and a fruit adds Value * calloriesValueMultiplier. For
    /// example, MaxHealth 50 and AttackDamage 5 with both multipliers at 1 gives 55.
    /// </summary>
    private void Trigger_TriggerEnter(object sender, TriggerEnterEventArgs args) {
        Transform collidedObjectTransform = args.Other.transform;

        if (collidedObjectTransform == null) {
            return;
        }
        // Contacts from bodies this component spat out are skipped, so they are not swallowed
        // again.
        if (SpittedBodies.Contains(args.Other.rigidbody)) {
            return;
        }
        
        float valueGethered = 0.0f;
        IDestroyable destroying = null;
        ICharacterComponent characterComponent = ObjectUtils.FindComponentUp<ICharacterComponent>(collidedObjectTransform);
        if (characterComponent != null && characterComponent.Character != null) {
            valueGethered += characterComponent.Character.CharacterModel.MaxHealth * healthValueMultiplier;
            valueGethered += characterComponent.Character.CharacterModel.AttackDamage * attackValueMultiplier;
            destroying = characterComponent.Character;
        }

        CollectibleObjectComponent collectibleComponent = ObjectUtils.FindComponentUp<CollectibleObjectComponent>(collidedObjectTransform);
        if (collectibleComponent != null && collectibleComponent.CollectibleObject != null) {
            IFruit fruit = collectibleComponent.CollectibleObject as IFruit;
            if (fruit != null) {
                valueGethered += fruit.Value * calloriesValueMultiplier;
                // If the object is both a character and a fruit, both values are added but the
                // fruit is the one destroyed.
                destroying = fruit;
            }
        }

        BlackHoleObjectComponent blackHoleObject = ObjectUtils.FindComponentUp<BlackHoleObjectComponent>(collidedObjectTransform);
        if (blackHoleObject != null) {
            // Black hole objects count toward closing progress, not toward CurrentGetheredValue.
            BlackHoleObjectsCurrentValue.Value += blackHoleObject.value;
            if (blackHoleObjectSwallowingEffect != null) {
                UnityEngine.Object.Instantiate(blackHoleObjectSwallowingEffect, periodicalEffectSpawnPosition.position, periodicalEffectSpawnPosition.rotation);
            }
        }

        // Characters and fruit go through their own Destroy; anything without such a model has its
        // whole GameObject removed via ObjectUtils.Destroy.
        if (destroying != null) {
            destroying.Destroy();
        }
        else {
            ObjectUtils.Destroy(collidedObjectTransform.gameObject);
        }

        CurrentGetheredValue += valueGethered;
    }

    /// <summary>
    /// Removes the body from SpittedBodies so later contacts from it are handled again.
    /// </summary>
    private void Trigger_TriggerExit(object sender, TriggerEnterEventArgs args) {
        Rigidbody collidedBody = args.Other.rigidbody;
        if (collidedBody != null) {
            SpittedBodies.Remove(collidedBody);
        }
    }

    private void BlackHoleObjectsCurrentValue_ValueChanged(object sender, ValueChangedEventArgs<float> args) {
        // Progress is clamped to 0..1 before the curve is sampled; with target 10 and value 4, the
        // default curve gives an interval of 6.4.
        float interpolation = Mathf.Clamp01(args.Value / blackHoleObjectsTargetValue);
        PeriodicalEffectInterval.IntervalValue = periodicalEffectIntervalCurve.Evaluate(interpolation);
    }

    private void Update() {
        float dTime = Time.deltaTime;
        // A zero frame time, as when paused, skips spitting, cleanup, effects and the closing
        // check.
        if (dTime == 0.0f) {
            return;
        }

        // At most one object is spat per positive result from RefreshInterval, so value beyond one
        // cost waits for the next refresh.
        if (RefreshInterval.Update(dTime) > 0) {
            BlackHoleSpitIfPossible();
        }

        // The loop runs backward so RemoveAt does not shift unvisited entries; destroyed Unity
        // objects compare equal to null here.
        for (int i = SpittedBodies.Count - 1; i >= 0; i--) {
            if (SpittedBodies[i] == null) {
                SpittedBodies.RemoveAt(i);
            }
        }

        if (PeriodicalEffectInterval.Update(dTime) > 0 && periodicalEffectPrefab != null) {
            UnityEngine.Object.Instantiate(periodicalEffectPrefab, periodicalEffectSpawnPosition.position, periodicalEffectSpawnPosition.rotation);
        }

        // Reaching the target exactly is enough to close.
        if (BlackHoleObjectsCurrentValue.Value >= blackHoleObjectsTargetValue) {
            CloseBlackHole();
        }
    }

    private void CloseBlackHole() {
        activateOnBlackHoleClosing.Activate();

        ObjectUtils.Destroy(gameObject);
    }

    private void BlackHoleSpitIfPossible() {
        if (spitObjects == null || spitObjects.Length == 0) {
            return;
        }

        // Scans from the dearest cost down and buys only the first affordable entry; with costs 2,
        // 5 and 9 and 7 gathered, it spits the 5 and keeps 2.
        for (int i = spitObjects.Length - 1; i >= 0; i--) {
            if (CurrentGetheredValue >= spitObjects[i].valueCost) {
                CurrentGetheredValue -= spitObjects[i].valueCost;
                BlackHoleSpit(spitObjects[i].prefab);
                break;
            }
        }
    }

    private void BlackHoleSpit(GameObject prefab) {
        // Spawned at the trigger's position, not this component's, with no rotation.
        GameObject spitted = UnityEngine.Object.Instantiate(prefab, trigger.transform.position, Quaternion.identity) as GameObject;
        Rigidbody body = ObjectUtils.FindComponentDown<Rigidbody>(spitted.transform);
        if (body == null) {
            // Every spit prefab needs a Rigidbody on itself or a child, or spitting throws.
            throw new GameException("Trying to spit object without rigidbody " + prefab.ToString());
        }

        // Registered so Trigger_TriggerEnter skips it while it is still inside the trigger.
        SpittedBodies.Add(body);

        float interpolation = UnityEngine.Random.value;
        // Speed is a random blend of min and max; min 20, max 30 and a random 0.25 give 22.5.
        float velocityScalar = spitInitialVelocityMin * (1.0f - interpolation) + spitInitialVelocityMax * interpolation;

        Vector3 velocityDirection = MathUtils.RandomVector(spitDirection, spitAngleMin, spitAngleMax);
        // VelocityChange adds the velocity directly, so spit speed does not depend on the body's
        // mass.
        body.AddForce(velocityDirection * velocityScalar, ForceMode.VelocityChange);
    }
}
