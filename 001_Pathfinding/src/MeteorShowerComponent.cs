/*
 * Rains meteorsCount meteors over duration seconds. Awake draws sorted random spawn times and one
 * random yaw shared by the whole shower. Update advances a clock, spawns every meteor whose time
 * has passed, and destroys the object after the last one. Each meteor aims at a random point
 * within areaRadius, snapped to the centre of a terrain cell when one lies there. It starts from a
 * jittered, yaw-rotated offset and gets a velocity that brings it to that point in flightDuration.
 */
using System;
using UnityEngine;

/// <summary>
/// <para>Component makes meteor rain</para>
/// </summary>
public class MeteorShowerComponent : MonoBehaviour
{
    #region Public fields

    public float duration = 1;
    public int meteorsCount = 1;
    public GameObject meteorPrefab;
    public Vector3 spawnRelativePosition = new Vector3(100.0f, 100.0f, 0.0f);
    public Vector3 spawnRelativePositionPrecision = new Vector3(30.0f, 0.0f, 30.0f);
    public float areaRadius = 100.0f;
    public float flightDuration = 2.0f;
    public float minRotAngle;
    public float maxRotAngle;

    #endregion

    #region Private fields

    /// <summary>
    /// Sorted spawn times in seconds from start; currentIndex points at the next unspawned one.
    /// </summary>
    private float[] meteorsCreationTimes;
    private float currentTimeSinceStart = 0;
    private int currentIndex = 0;
    /// <summary>
    /// Yaw shared by all meteors of this shower, so they all arrive from one direction.
    /// </summary>
    private Quaternion rot;

    #endregion

    #region MonoBehaviour

    private void Awake()
    {
        if(this.meteorPrefab == null)
        {
            throw new NullReferenceException("meteorPrefab");
        }

        // At least one time must exist because Update reads index 0 unconditionally.
        if(this.meteorsCount <= 0)
        {
            throw new ArgumentOutOfRangeException("meteorsCount", "Must be greater than 0");
        }

        this.meteorsCreationTimes = new float[this.meteorsCount];

        for (int i = 0; i < this.meteorsCreationTimes.Length; i++)
        {
            this.meteorsCreationTimes[i] = UnityEngine.Random.value * this.duration;
        }

        // Sorting lets Update consume the times in order with a single index.
        Array.Sort(this.meteorsCreationTimes);

        
        this.rot = Quaternion.AngleAxis(UnityEngine.Random.Range(this.minRotAngle, this.maxRotAngle), Vector3.up);


    }

    private void Update()
    {
        this.currentTimeSinceStart += Time.deltaTime;

        // Several meteors may spawn in one long frame; the break after the last one keeps the
        // index inside the array.
        while (this.meteorsCreationTimes[this.currentIndex] <= this.currentTimeSinceStart)
        {
            this.currentIndex++;
            this.SpawnMeteor();

            if (this.currentIndex >= this.meteorsCreationTimes.Length)
            {
                UnityEngine.Object.Destroy(this.gameObject);
                break;
            }
        }
    }

    private void SpawnMeteor()
    {
        int xBase = GameRoot.Instance.TerrainGrid.gridData.xRes;
        int zBase = GameRoot.Instance.TerrainGrid.gridData.zRes;

        TerrainGrid terrainGrid = GameRoot.Instance.TerrainGrid;

        // The circle's x and y map to world x and z around this object.
        Vector2 areaShift = UnityEngine.Random.insideUnitCircle * this.areaRadius;

        Vector3 startPos = this.transform.position;
        
        startPos.x += areaShift.x;
        startPos.z += areaShift.y;
		
		Cell cell;
		bool result = terrainGrid.GetCellAtPoint(startPos, out cell);
		
		Vector3 cellPos = startPos;
		// Without a cell under the point, the raw point is used as the target.
		if(result)
		{
			terrainGrid.GetCellCenterPoint(cell, out cellPos);
		}

        Vector3 precisionAddition = this.spawnRelativePositionPrecision;
        Vector3 randomShift = new Vector3(UnityEngine.Random.Range(-precisionAddition.x, precisionAddition.x),
                                          UnityEngine.Random.Range(-precisionAddition.y, precisionAddition.y),
                                          UnityEngine.Random.Range(-precisionAddition.z, precisionAddition.z));

        Vector3 spawnPos = cellPos + this.spawnRelativePosition + randomShift;
        // Rotates the spawn point about the target around the vertical axis. Example: offset
        // (100,100,0) with yaw 90 becomes (0,100,-100), so the height is unchanged.
        spawnPos = cellPos + rot * (spawnPos - cellPos);
        
        Vector3 throwVelocity = PhysicsUtils.ThrowVelocity(spawnPos, cellPos, this.flightDuration);

        GameObject meteor = Instantiate(this.meteorPrefab, spawnPos, Quaternion.identity) as GameObject;

        Rigidbody meteorRigidbody = ObjectUtils.FindComponentDown<Rigidbody>(meteor.transform);
        // The velocity is set directly on the Rigidbody found under the meteor.
        meteorRigidbody.velocity = throwVelocity;
    }

    #endregion
}
