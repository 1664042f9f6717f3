/*
 * Spawns a prefab at a random point of a zone, snapped to the center of the terrain grid cell
 * containing it, with a random yaw plus spawnShift. The delay is baseTimeToSpawn minus elapsed
 * time times elapsedTimeCoef, randomized and floored at minTimeToSpawn. A non-periodic spawner
 * destroys itself after its first attempt.
 */
using UnityEngine;

public class SpawnGameObjectInsideZoneComponent : MonoBehaviour
{
    public GameObject spawnPrefab;
    public IZoneComponent zone;
    public bool periodic;
    public float timeToSpawnDeviation;
    public float minTimeToSpawn;
    public float elapsedTimeCoef;
    public bool destroyAfterSpawn;

    public float baseTimeToSpawn = 5;
    public Vector3 spawnShift = Vector3.zero;

    private float ElapsedTime { get; set; }
    private float CurrentTime { get; set; }

    void Start()
    {
        if (spawnPrefab == null)
        {
            throw new System.NullReferenceException("spawnPrefab");
        }

        if (zone == null)
        {
            throw new System.NullReferenceException("zone");
        }

        ResetTime();

    }

    void FixedUpdate()
    {
        float dt = Time.fixedDeltaTime;

        ElapsedTime += dt;
        CurrentTime -= dt;

        if (CurrentTime <= 0)
        {
            SpawnObject();

            if (!periodic)
            {
                ObjectUtils.Destroy(gameObject);
            }
            else
            {
                ResetTime();
            }
        }
    }
    
    private void ResetTime()
    {
        // The delay is assigned rather than added, so any time past zero is dropped.
        CurrentTime = MathUtils.RandomDeviation((baseTimeToSpawn - ElapsedTime * elapsedTimeCoef), timeToSpawnDeviation);
        if (minTimeToSpawn > CurrentTime)
        {
            CurrentTime = minTimeToSpawn;
        }
    }

    private void SpawnObject()
    {
        Vector3 pos = zone.Zone.GetRandomPoint();

        Cell cell;
        // A point outside the grid spawns nothing, yet the timer still resets or the spawner is
        // still destroyed.
        if(GameRoot.Instance.TerrainGrid.GetCellAtPoint(pos, out cell))
        {
            Vector3 cellPos = GameRoot.Instance.TerrainGrid.GetCellCenterPointUnsafe(cell);

            GameObject go = Instantiate(spawnPrefab, cellPos + spawnShift, Quaternion.AngleAxis(UnityEngine.Random.value * 360f, Vector3.up)) as GameObject;   

            // destroyAfterSpawn destroys the spawner only after a successful spawn.
            if (destroyAfterSpawn)
            {
                ObjectUtils.Destroy(gameObject);
            }
        }

        
    }
}
