/*
 * Schedules repeated prefab spawns whose interval and batch size follow curves over elapsed time.
 * A simulated clock runs ahead of play: Awake advances it by prewarmTime in fixed steps, and each
 * FixedUpdate advances it one more step. Each time SpawnInterval fires on that clock, the gap
 * since the previous firing and the sampled count are queued. UpdateQueue plays the queue back in
 * real time, spawning each batch through a CreateGameObjectGameEvent once its gap has elapsed. The
 * schedule is therefore decided about prewarmTime seconds in advance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpawnGameObjectByCurvesAsGameEventComponent: MonoBehaviour {
    public enum SpawnPosition {
        Transform,
        CenterOnGround,
        RandomOnGround, 
        Center
    }

    public SpawnGameObjectByCurvesAsGameEventComponent.SpawnPosition spawnPositin;
    public Transform spawnTransform;
    public GameEventType spawnAsGameEventType;
    public GameObject prefab;

    public float timeToActivate;
    public int randomTriesCount = 10;

    /// <summary>
    /// Seconds of schedule generated in Awake; it is also how far the simulated clock stays ahead
    /// of playback.
    /// </summary>
    public float prewarmTime = 150.0f;

    /// <summary>
    /// Interval in seconds, sampled at simulated time; the default goes from 10 at time 0 to 5 at
    /// time 10.
    /// </summary>
    public AnimationCurve spawnIntervalTime = AnimationCurve.Linear(0.0f, 10.0f, 10.0f, 5.0f);
    public float intervalDeviation = 0.1f;
    /// <summary>
    /// Batch size sampled at simulated time and truncated to int; values below 1 give 0, which
    /// Spawn skips.
    /// </summary>
    public AnimationCurve spawnCount = AnimationCurve.Linear(0.0f, 1.0f, 10.0f, 1.0f);

    private Interval SpawnInterval {
        get;
        set;
    }

    /// <summary>
    /// Simulated clock, advanced only by AddPrewarmTime.
    /// </summary>
    private float CurrentTime {
        get;
        set;
    }

    /// <summary>
    /// Simulated time of the last firing, so the queue holds gaps rather than absolute times.
    /// </summary>
    private float LastEventTime {
        get;
        set;
    }

    private Queue<ObjectGenerationData> ObjectGenerationDataQueue {
        get;
        set;
    }

    private void Awake() {
        if (spawnTransform == null) {
            spawnTransform = transform;
        }

        // _unknown is rejected up front so every scheduled event has a concrete type.
        if (spawnAsGameEventType == GameEventType._unknown) {
            throw new GameException("spawnAsGameEventType cannot be _unknown");
        }

        this.ObjectGenerationDataQueue = new Queue<ObjectGenerationData>();

        this.LastEventTime = this.CurrentTime;
        this.SpawnInterval = new Interval(spawnIntervalTime.Evaluate(this.CurrentTime));

        // Uses the fixed step so the prewarmed schedule has the same granularity as FixedUpdate.
        AddPrewarmTime(prewarmTime, Time.fixedDeltaTime);
    }

    private void AddPrewarmTime(float time, float timeStepSize) {
        if (timeStepSize <= 0.0f) {
            // A non-positive step would never reduce time, so the loop below would not end.
            throw new ArgumentException("timeStepSize > 0");
        }
        while (time > 0.0f) {

            time -= timeStepSize;

            float dTime;
            // The last step is shortened to land exactly on the requested time; 0.05 s in steps of
            // 0.02 runs as 0.02, 0.02 and 0.01.
            if (time < 0.0f) {
                dTime = timeStepSize + time;
                time = 0.0f;
            } else {
                dTime = timeStepSize;
            }
            this.CurrentTime += dTime;

            if (SpawnInterval.Update(dTime) > 0) {
                // The cast truncates toward zero, so a sampled 1.9 gives 1.
                int objectCount = (int)spawnCount.Evaluate(this.CurrentTime);
                ObjectGenerationDataQueue.Enqueue(new ObjectGenerationData(this.CurrentTime - this.LastEventTime, objectCount));

                // The next interval is sampled at the firing time and jittered by
                // intervalDeviation.
                SpawnInterval.IntervalValue = MathUtils.RandomDeviation(spawnIntervalTime.Evaluate(this.CurrentTime), this.intervalDeviation);
                this.LastEventTime = this.CurrentTime;
            }
        } 
    }

    private void FixedUpdate() {
        float dTime = Time.fixedDeltaTime;

        // Extends the schedule by one step and then consumes the queue, keeping the look-ahead
        // constant.
        AddPrewarmTime(dTime, dTime);
        UpdateQueue(dTime);
    }

    private void UpdateQueue(float dTime) {
        if (ObjectGenerationDataQueue.Count == 0) {
            return;
        }

        // Only the head entry counts down; later entries hold gaps relative to their predecessor,
        // so their wait begins once they reach the head.
        ObjectGenerationData data = ObjectGenerationDataQueue.Peek();
        // ObjectGenerationData is a class, so this decrement persists on the queued instance
        // between steps.
        data.Time -= dTime;
        if (data.Time <= 0.0f) {
            // At most one entry spawns per step, and any overshoot below zero is not carried to
            // the next entry.
            this.Spawn(data.Count);
            ObjectGenerationDataQueue.Dequeue();
        }
    }

    private IGameEvent Spawn(int objectCount) {
        // Zero or negative counts schedule nothing and return null.
        if (objectCount <= 0) {
            return null;
        }

        Vector3 spawnPosition = Vector3.zero;
        Quaternion spawnRotation = Quaternion.identity;

        if (spawnPositin == SpawnGameObjectByCurvesAsGameEventComponent.SpawnPosition.Transform) {
            spawnPosition = spawnTransform.position;
            spawnRotation = spawnTransform.rotation;
        }

        if (spawnPositin == SpawnGameObjectByCurvesAsGameEventComponent.SpawnPosition.CenterOnGround) {
            TerrainGrid terrainGrid = GameRoot.Instance.TerrainGrid;

            int x = terrainGrid.gridData.xRes / 2;
            int z = terrainGrid.gridData.zRes / 2;

            if (!terrainGrid.GetCellCenterPoint(new Cell(x, z), out spawnPosition)) {
                return null;
            }
        }

        if (spawnPositin == SpawnGameObjectByCurvesAsGameEventComponent.SpawnPosition.RandomOnGround) {
            TerrainGrid terrainGrid = GameRoot.Instance.TerrainGrid;

            if (!this.GetRandomValidCellCenter(randomTriesCount, out spawnPosition)) {
                return null;
            }
        }

        if (spawnPositin == SpawnPosition.Center) {
            TerrainGrid terrainGrid = GameRoot.Instance.TerrainGrid;
            int x = terrainGrid.gridData.xRes / 2;
            int z = terrainGrid.gridData.zRes / 2;

            if (!terrainGrid.GetCellCenterPoint(new Cell(x, z), out spawnPosition)) {
                spawnPosition = terrainGrid.GetCellCenterXZ(new Cell(x, z));
            }
        }

        // Uses timeToActivate as is, with no deviation, and passes the batch size to the event.
        IGameEvent spawnGameEvent = new CreateGameObjectGameEvent(this.spawnAsGameEventType, this.timeToActivate, prefab,
            new Vector3Wrapper(spawnPosition), new QuaternionWrapper(spawnRotation),
            objectCount);

        GameRoot.Instance.GameEventsManager.Add(spawnGameEvent);

        return spawnGameEvent;
    }

    /// <summary>
    /// Tries up to tries random in-range cells and returns the first with a ground point; otherwise
    /// it returns false and Vector3.zero.
    /// </summary>
    private bool GetRandomValidCellCenter(int tries, out Vector3 cellCenter) {
        TerrainGrid terrainGrid = GameRoot.Instance.TerrainGrid;

        int xRes = terrainGrid.gridData.xRes;
        int zRes = terrainGrid.gridData.zRes;

        while (tries > 0) {
            Cell cell = new Cell(UnityEngine.Random.Range(0, xRes), UnityEngine.Random.Range(0, zRes));
            if (terrainGrid.GetCellCenterPoint(cell, out cellCenter)) {
                return true;
            }
            tries--;
        }

        cellCenter = Vector3.zero;
        return false;
    }

    /// <summary>
    /// One queued batch: Time is the remaining wait before it spawns, and Count is its size.
    /// </summary>
    public class ObjectGenerationData {
        public ObjectGenerationData(float time, int count) {
            this.Time = time;
            this.Count = count;
        }

        public float Time {
            get;
            set;
        }

        public int Count {
            get;
            protected set;
        }
    }
}
