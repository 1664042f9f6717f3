/*
 * Destroys characters entering devourCharacterTrigger that pass the targets predicates and the
 * adult or child filters, and counts each one. The count sets the progress fed into
 * tickingIntervalForProgress, so the tick prefab's spawn interval changes as characters are
 * devoured. Once charactersToDevour is reached, the portal stops particle emission on
 * particleTransform and destroys destroyOnRelease.
 */
using System;
using UnityEngine;

public class DevouringPortalComponent : MonoBehaviour {
    public Transform particleTransform;
    public TriggerEventsComponent devourCharacterTrigger;
    public CharacterPredicatesCollection targets;
    public int charactersToDevour = 3;
    public bool devourAdults = true;
    public bool devourChildren = true;
    public Transform destroyOnRelease;
    public GameObject progressTickingPrefab;
    public Transform progressTickingTransform;
    public AnimationCurve tickingIntervalForProgress = AnimationCurve.Linear(10.0f, 0.0f, 1.0f, 0.5f);

    private Interval TickingInterval {
        get;
        set;
    }

    private int DevouredCharactersCount {
        get;
        set;
    }

    private void Awake() {
        if (devourCharacterTrigger == null) {
            throw new NullReferenceException("devourCharacterTrigger");
        }

        devourCharacterTrigger.TriggerEnter += this.DevourCharacter_TriggerEnter;

        if (progressTickingTransform == null) {
            progressTickingTransform = transform;
        }

        this.TickingInterval = new Interval(CalculateInterval());
    }

    private void DevourCharacter_TriggerEnter(object sender, TriggerEnterEventArgs e) {
        // Searches downward from the entering collider's transform for the character component.
        BaseCharacterComponent character = ObjectUtils.FindComponentDown<BaseCharacterComponent>(e.Other.transform);
        if (character != null && character.Character != null && !character.Character.IsDestroyed) {
            ICharacter baseCharacter = character.Character;
            if (targets.Result(baseCharacter)) {
                // A character is taken if it is fully grown and devourAdults is set, or not fully
                // grown and devourChildren is set.
                if ((devourAdults && baseCharacter.CharacterModel.IsFullyGrown) || (devourChildren && !baseCharacter.CharacterModel.IsFullyGrown)) {
                    character.Character.Destroy();
                    DevouredCharactersCount++;
                    this.TickingInterval.IntervalValue = CalculateInterval();
                    if (DevouredCharactersCount >= charactersToDevour) {
                        ReleasePortal();
                    }
                }
            }
        }
    }

    private void ReleasePortal() {
        ParticleUtils.SetEmmisionEnabled(particleTransform, false, true);
        if (destroyOnRelease != null) {
            ObjectUtils.Destroy(destroyOnRelease);
        }
    }

    private void FixedUpdate() {
        float dTime = Time.deltaTime;
        // Inside FixedUpdate, Time.deltaTime returns the fixed step, so ticking advances with
        // physics time.
        if (TickingInterval.Update(dTime) > 0) {
            if (progressTickingPrefab != null) {
                UnityEngine.Object.Instantiate(progressTickingPrefab, progressTickingTransform.position, progressTickingTransform.rotation);
            }
        }
    }

    private float CalculateInterval() {
        // Progress is devoured count over the required count; with 3 required and 1 devoured, the
        // curve is sampled at about 0.33.
        float interpolation = (float)DevouredCharactersCount / charactersToDevour;
        return tickingIntervalForProgress.Evaluate(interpolation);
    }
}
