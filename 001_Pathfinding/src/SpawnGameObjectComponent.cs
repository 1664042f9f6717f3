/*
 * Spawns a prefab at spawnPoint after a randomized delay, either once or periodically, and raises
 * ObjectSpawned with each new instance. Periodic intervals shrink as elapsed time grows. Spawning
 * can be capped by maxSpawnCount, and the spawner can destroy itself when it stops.
 */
using UnityEngine;
using System;

public class SpawnGameObjectComponent : MonoBehaviour
{
    public GameObject spawnPrefab;
    public Transform spawnPoint;
    public bool periodic;
    public float timeToSpawnDeviation;
    public float minTimeToSpawn;
    public float elapsedTimeCoef;
    public event EventHandler<ObjectSpawndEventArgs> ObjectSpawned;
    public bool limitedSpawn;
    public bool destroyAfterSpawn;

    public float baseTimeToSpawn = 5;
    public int maxSpawnCount = 1;

    private float ElapsedTime { get; set; }
    private float CurrentTimeLeftToSpawn { get; set; }
    private int SpawnedCount { get; set; }

    void Start()
    {
        if (spawnPrefab == null)
        {
            throw new System.NullReferenceException("spawnPrefab");
        }

        if (spawnPoint == null)
        {
            spawnPoint = transform;
        }

        ResetTime();

        // ElapsedTime is still zero here, so a base delay of zero or less, for example
        // baseTimeToSpawn 0, spawns immediately in Start.
        if (CurrentTimeLeftToSpawn <= 0)
        {
            SpawnObject();
            SpawnedCount++;

            if (!periodic)
            {
                enabled = false;
                if (destroyAfterSpawn)
                {
                    ObjectUtils.Destroy(gameObject);
                }
            }
        }
    }

    void FixedUpdate()
    {
        float dt = Time.fixedDeltaTime;

        ElapsedTime += dt;
        CurrentTimeLeftToSpawn -= dt;

        if (CurrentTimeLeftToSpawn <= 0)
        {
            // The cap is checked when the next spawn is due, so with a cap of 2 the component
            // stops one interval after the second spawn.
            if (limitedSpawn && SpawnedCount >= maxSpawnCount)
            {
                enabled = false;
                if (destroyAfterSpawn)
                {
                    ObjectUtils.Destroy(gameObject);
                }
                return;
            }

            SpawnObject();
            SpawnedCount++;

            if (!periodic)
            {
                enabled = false;
                if (destroyAfterSpawn)
                {
                    ObjectUtils.Destroy(gameObject);
                }
                return;
            }

            if (periodic)
            {
                ResetTime();
            }
        }
    }

    private void ResetTime()
    {
        // Adding to the remaining time keeps any overshoot: -0.02 plus a 5 second delay leaves
        // 4.98. With baseTimeToSpawn 5, elapsedTimeCoef 0.1 and 20 seconds elapsed, the base delay
        // is 3 before deviation and the minTimeToSpawn floor are applied.
        CurrentTimeLeftToSpawn += MathUtils.RandomDeviation((baseTimeToSpawn - ElapsedTime * elapsedTimeCoef), timeToSpawnDeviation);
        if (minTimeToSpawn > CurrentTimeLeftToSpawn)
        {
            CurrentTimeLeftToSpawn = minTimeToSpawn;
        }
    }

    private void SpawnObject()
    {
        GameObject go = Instantiate(spawnPrefab, spawnPoint.position, spawnPoint.rotation) as GameObject;

        if (ObjectSpawned != null)
        {
            ObjectSpawned(this, new ObjectSpawndEventArgs(go));
        }
    }

    void OnDestroy()
    {
        // Clearing the event drops every subscriber reference when the spawner is destroyed.
        ObjectSpawned = null;
    }

    /// <summary>
    /// Carries the spawned GameObject; the constructor rejects null.
    /// </summary>
    public class ObjectSpawndEventArgs : EventArgs
    {
        public ObjectSpawndEventArgs(GameObject go)
        {
            if (go == null)
            {
                throw new NullReferenceException("go");
            }
            GameObject = go;
        }

        public GameObject GameObject { get; protected set; }
    }
}
