using UnityEngine;
using System.Collections;

/// <summary>
/// Spawns prefab copies at spawnTransform in batches. The gap between batches and the batch size
/// both follow curves over the time this component has run.
/// </summary>
public class SpawnGameObjectsByCurvesComponent : MonoBehaviour
{
    /// <summary>
    /// Prefab to spawn
    /// </summary>
    public GameObject prefab;

    public Transform spawnTransform;

    /// <summary>
    /// The spawn interval time.
    /// </summary>
    public AnimationCurve spawnIntervalTime = AnimationCurve.Linear(0f, 10f, 10f, 5f);

    /// <remarks>
    /// If this parameter is set to 0.0f, all units will be spawned in single update.
    /// </remarks>
    public float singleObjectSpawnIntervalTime;

    /// <summary>
    /// Passed to MathUtils.RandomDeviation together with the curve value each time the batch
    /// interval is renewed.
    /// </summary>
    public float intervalDeviation = 0.1f;

    /// <summary>
    /// The value is cut down to an int, so a curve value of 1.9 gives a batch of 1 and values under
    /// 1 give no objects.
    /// </summary>
    public AnimationCurve spawnCount = AnimationCurve.Linear(0f, 1f, 10f, 1f);

    #region Unity & IEnumerable

    /// <summary>
    /// Gets or sets timer for spawn interval.
    /// </summary>
    /// <value>The spawn interval timer.</value>
    public Interval SingleObjectSpawnInterval { get; set; }

    private int ObjectsToSpawn { get; set; }

    public float CurrentTime { get; set; }

    #endregion

    /// <summary>
    /// Gets or sets timer for spawn interval.
    /// </summary>
    /// <value>The spawn interval timer.</value>
    private Interval SpawnInterval { get; set; }

    #region Unity callbacks

    private void Awake()
    {
        if (spawnTransform == null)
        {
            spawnTransform = transform;
        }

        // CurrentTime is still zero here unless something set it earlier, so the first gap comes
        // from the start of the curve.
        SpawnInterval = new Interval(spawnIntervalTime.Evaluate(CurrentTime));

        SingleObjectSpawnInterval = new Interval(singleObjectSpawnIntervalTime);
    }

    private void Update()
    {
        float deltaTime = Time.deltaTime;

        // A paused frame adds no time and spawns nothing, so objects still owed stay queued.
        if (deltaTime == 0)
        {
            return;
        }

        CurrentTime += deltaTime;

        int numberOfSpawnIntervalsPassed = SpawnInterval.Update(deltaTime);

        // However many intervals passed in one frame, only one batch is added.
        if (numberOfSpawnIntervalsPassed > 0)
        {
            int objectsCountToSpawn = (int) spawnCount.Evaluate(CurrentTime);

            ObjectsToSpawn += objectsCountToSpawn;

            // The next gap is read from the curve at the current time. With the default curve,
            // after 4 seconds this gives about 8 seconds before the deviation.
            SpawnInterval.IntervalValue = MathUtils.RandomDeviation(
                spawnIntervalTime.Evaluate(CurrentTime),
                intervalDeviation);
        }

        // A zero or negative per-object interval empties the whole queue in this frame.
        if (singleObjectSpawnIntervalTime <= 0f)
        {
            for (int i = ObjectsToSpawn; i > 0; i--)
            {
                Instantiate(prefab, spawnTransform.position, spawnTransform.rotation);

                ObjectsToSpawn--;
            }
        }
        else
        {
            // At most one object per elapsed per-object interval, and never more than are queued.
            int numberOfObjectSpawnIntervalsPassed = Mathf.Min(
                ObjectsToSpawn,
                SingleObjectSpawnInterval.Update(deltaTime));

            for (int i = 0; i < numberOfObjectSpawnIntervalsPassed; i++)
            {
                Instantiate(prefab, spawnTransform.position, spawnTransform.rotation);

                ObjectsToSpawn--;
            }
        }
    }

    #endregion
}
