/*
 * Plays a timed scripted sequence, an iterator that Update advances one step per frame. The
 * sequence starts looping music, waits, sends every spawned mover to a random new target, waits,
 * spawns an object, waits again and then destroys the movers. The spawn sources' events collect
 * those movers from Awake on. The waits count down the public time fields themselves, so those
 * values are used up by the run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NestSecretComponent : MonoBehaviour {

    public SoundInfoData music;
    public SequenceSoundControllerComponent musicController;
    public SpawnGameObjectComponent[] spawnSources;
    public Transform[] newTargets;
    public GameObject objectToSpawn;
    public Transform placeToSpawn;

    public float timeToSetNewTargets = 20.0f;
    public float timeToSpawnObject = 10.0f;
    public float timeToDestroy = 3.0f;

    private List<MoveTransformInVectorFieldComponent> SpawnedTargets { get; set; }

    /// <summary>
    /// The enumerator over UpdateSequence is created once in Awake, so the sequence runs once.
    /// </summary>
    private IEnumerator Sequence { get; set; }

    private void Awake() {

        SpawnedTargets = new List<MoveTransformInVectorFieldComponent>();

        Sequence = UpdateSequence().GetEnumerator();

        foreach(var spawnSource in spawnSources) {
            spawnSource.ObjectSpawned += SpawnSource_ObjectSpawned;
        }
    }

    private void SpawnSource_ObjectSpawned(object sender, SpawnGameObjectComponent.ObjectSpawndEventArgs e) {

        MoveTransformInVectorFieldComponent moveTransformInVectorField = e.GameObject.GetComponent<MoveTransformInVectorFieldComponent>();

        if(moveTransformInVectorField != null) {
            SpawnedTargets.Add(moveTransformInVectorField);
        }
    }

    /// <summary>
    /// Update writes the frame time here before each step, because the iterator's wait loops read
    /// it.
    /// </summary>
    private float UpdateDTime { get; set; }

    private void Update() {

        UpdateDTime = Time.deltaTime;
        // After the sequence finishes, MoveNext keeps returning false and each Update does nothing
        // more.
        if(Sequence.MoveNext()) {
            return;
        }
    }

    private IEnumerable UpdateSequence() {

        // With _none, no music is started.
        if(music.soundName != SoundName._none) {

            // The music goes through musicController when one is assigned, and through the global
            // sound manager otherwise.
            var soundInfo = new SoundInfo(music) { Loop = true };

            if(musicController != null) {
                musicController.PlaySoundNow(soundInfo, 1.0f);
            }
            else {
                GameRoot.Instance.SoundManager.PlaySound(soundInfo);
            }
        }

        // At 60 frames per second, the default 20 s wait lasts about 1200 frames.
        while(timeToSetNewTargets > 0.0f) {
            timeToSetNewTargets -= UpdateDTime;
            yield return true;
        }

        foreach(var spawnedTarget in SpawnedTargets) {

            // With no new targets, the movers are left unchanged.
            if(newTargets.Length > 0) {
                spawnedTarget.fallbackTarget = newTargets.GetRandomItem();
                spawnedTarget.vectorField = null;
            }
        }

        while(timeToSpawnObject > 0.0f) {
            timeToSpawnObject -= UpdateDTime;
            yield return true;
        }

        if(placeToSpawn != null && objectToSpawn != null) {
            Instantiate(objectToSpawn, placeToSpawn.position, placeToSpawn.rotation);
        }

        while(timeToDestroy > 0.0f) {
            timeToDestroy -= UpdateDTime;
            yield return true;
        }

        // Movers already destroyed compare equal to null under Unity's rules and are skipped.
        foreach(var spawnedTarget in SpawnedTargets) {

            if(spawnedTarget != null) {
                spawnedTarget.gameObject.Destroy();
            }
        }
    }
}
