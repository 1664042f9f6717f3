/*
 * Sets burnable objects on fire while they stay inside a trigger, and every so often scares nearby
 * characters away from the fire. Awake hooks the trigger's enter and exit events and a
 * change-notifying dictionary keyed by collider. On enter, an entry is added, and the dictionary's
 * Added event applies the first burn and arms a countdown. Update counts each entry down and burns
 * again when it reaches zero, while exit removes the entry. A growth spell puts the fire out: it
 * destroys the transform when no particle systems are found, and otherwise stops emission, unhooks
 * the trigger and disables the component.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FireComponent : MonoBehaviour, IGrowthSpellTarget {

    public TriggerEventsComponent fireTrigger;
    public float degenerateStrength = 10.0f;
    public float damagePerSecond = 1.0f;
    public float incinerationDuration = 5.0f;
    public float degenerationDuration = 1.0f;
    public CharacterPredicatesCollection fearTargets;
    public float fearCheckIntervalTime = 1.0f;
    public float fearRange = 3.0f;
    public float fearTime = 2.0f;
    public float fearDeviation = 0.1f;

    private Interval FearCheckInterval {get;set;}

    /// <summary>
    /// Record for one tracked collider: the burn target found above it and the seconds left until
    /// its next burn.
    /// </summary>
    public class BurnSpellTargetData {
        public BurnSpellTargetComponent burnSpellTarget;
        public float timeLeftToReactivate;
    }

    /// <summary>
    /// Keyed by the entering collider rather than the target, so a target with two colliders inside
    /// the trigger gets two entries and is burned by each.
    /// </summary>
    private ConsciousDictionary<Collider, BurnSpellTargetData> BurnSpellTargetDataDict {get;set;}

    private void Awake() {

        if(fireTrigger == null) {
            throw new NullReferenceException("fireTrigger");
        }

        fireTrigger.TriggerEnter += FireTrigger_TriggerEnter;
        fireTrigger.TriggerExit += FireTrigger_TriggerExit;

        BurnSpellTargetDataDict = new ConsciousDictionary<Collider, BurnSpellTargetData>();
        BurnSpellTargetDataDict.DictionaryChanged += BurnSpellTargetDataDict_Changed;

        // Adding this component at runtime, with this object as its target, is what lets growth
        // spells reach the fire.
        gameObject.AddComponent<GrowthSpellTargetComponent>().GrowthSpellTarget = this;

        FearCheckInterval = new Interval(fearCheckIntervalTime);
        // The first check comes after a random part of one interval, between zero and
        // fearCheckIntervalTime, rather than a full interval.
        FearCheckInterval.IntervalValue = UnityEngine.Random.value * fearCheckIntervalTime;
    }

    #region IGrowthSpellTarget implementation

    public void Growth(GrowthSpellData growthSpellData) {

        var allParticleEffects = transform.FindComponentsDown<ParticleSystem>();

        // With no particle systems found, the whole transform is destroyed; otherwise the fire
        // stays in the scene but stops emitting and no longer burns anything.
        if(allParticleEffects.Count == 0) {
            transform.Destroy();
        }
        else {
            foreach(var particleEffect in allParticleEffects) {
                particleEffect.enableEmission = false;
            }
            // Unhooking stops new entries, and disabling the component stops Update, so tracked
            // targets are no longer reburned or scared.
            fireTrigger.TriggerEnter -= FireTrigger_TriggerEnter;
            fireTrigger.TriggerExit -= FireTrigger_TriggerExit;
            enabled = false;
        }
    }

    #endregion

    private void Burn(IBurnSpellTarget burnSpelltarget) {

        // Each burn is built from the current field values, so changes made in the inspector apply
        // to the next burn.
        BurnSpellData burnSpellData = new BurnSpellData(degenerateStrength, damagePerSecond, incinerationDuration, degenerationDuration);

        burnSpelltarget.Burn(burnSpellData, new Vector3Wrapper(transform.position));
    }

    private void BurnSpellTargetDataDict_Changed(object sender, DictionaryChangedEventArgs<Collider, BurnSpellTargetData> e) {

        // Only additions need work; removal just ends the periodic reburn, because Update no
        // longer sees the entry.
        switch(e.DictionaryChangeType) {
            case DictionaryChangeType.Added: {
                    Burn(e.Item.burnSpellTarget.BurnSpellTarget);

                    // With incinerationDuration 5, a target that stays inside is burned at 0 s, 5
                    // s, 10 s and so on.
                    e.Item.timeLeftToReactivate = incinerationDuration;
                    break;
                }
        }
    }

    private void FireTrigger_TriggerEnter(object sender, TriggerEnterEventArgs e) {

        BurnSpellTargetComponent burnSpellTargetComponent = e.Other.transform.FindComponentUp<BurnSpellTargetComponent>();

        // A collider is accepted only if a burn target component sits on it or above it, that
        // component has a target, and the collider isn't already tracked.
        if(burnSpellTargetComponent != null && burnSpellTargetComponent.BurnSpellTarget != null && BurnSpellTargetDataDict.ContainsKey(e.Other) == false) {
            BurnSpellTargetData burnSpellTargetData = new BurnSpellTargetData();
            burnSpellTargetData.burnSpellTarget = burnSpellTargetComponent;
            BurnSpellTargetDataDict.Add(e.Other, burnSpellTargetData);
        }
    }

    private void FireTrigger_TriggerExit(object sender, TriggerExitEventArgs e) {

        // Leaving the trigger ends the periodic burning for that collider.
        BurnSpellTargetDataDict.Remove(e.Other);
    }

    private void SpawnFearIntoCreatures(Vector3 position, float range) {

        // Comparing squared distances avoids a square root: a range of 3 gives 9.
        float sqrRange = range * range;

        // A character is chosen only if it is enabled, not fearless, within range and accepted by
        // fearTargets.
        var objects = GameRoot.Instance.ObjectsManager.CharactersManager.GetCharacters((x) => x.Enabled && !x.CharacterModel.Fearless
            && (x.Position - position).sqrMagnitude <= sqrRange && fearTargets.Result(x));

        foreach(var currentCharacter in objects) {

            var sensesAI = currentCharacter.AgentAI as ISensesAI;

            if(sensesAI != null) {

                var threatsMemory = sensesAI.ThreatsMemory;

                // The threat is placed at the fire's position at the moment of the check.
                IVector3 threatPosition = new Vector3Wrapper(position);

                var memoryUnit = threatsMemory.AddPosition(threatPosition);
                // The memory lifetime is fearTime varied by fearDeviation.
                memoryUnit.BaseLifetime = MathUtils.RandomDeviation(fearTime, fearDeviation);
                memoryUnit.ResetLiftime();
            }
        }
    }

    private void Update() {

        float dTime = Time.deltaTime;

        if(FearCheckInterval.Update(dTime) > 0) {
            SpawnFearIntoCreatures(transform.position, fearRange);
        }

        // The list is allocated only once a destroyed target turns up, so frames with nothing to
        // remove allocate nothing.
        List<Collider> objectsWhichNoLongerExistsList = null;

        foreach(var burnSpellTargetDataPair in BurnSpellTargetDataDict) {
            var burnSpellTargetData = burnSpellTargetDataPair.Value;
            // Unity's == reports a destroyed component as null, so this catches targets destroyed
            // while they were inside.
            if(burnSpellTargetData.burnSpellTarget == null) {
                if(objectsWhichNoLongerExistsList == null) {
                    objectsWhichNoLongerExistsList = new List<Collider>();
                }

                objectsWhichNoLongerExistsList.Add(burnSpellTargetDataPair.Key);
            }
            else {
                // Subtracting the frame time and resetting to incinerationDuration keeps one burn
                // per incinerationDuration seconds per entry.
                burnSpellTargetData.timeLeftToReactivate -= dTime;
                if(burnSpellTargetData.timeLeftToReactivate <= 0.0f) {
                    burnSpellTargetData.timeLeftToReactivate = incinerationDuration;
                    Burn(burnSpellTargetData.burnSpellTarget.BurnSpellTarget);
                }
            }
        }

        // remove destroyed objects from dictionary
        if(objectsWhichNoLongerExistsList != null) {
            // Removals are collected during the loop and applied only after it, instead of
            // changing the dictionary while it is being enumerated.
            foreach(var objectWhichNoLongerExists in objectsWhichNoLongerExistsList) {
                BurnSpellTargetDataDict.Remove(objectWhichNoLongerExists);
            }
        }
    }
}
