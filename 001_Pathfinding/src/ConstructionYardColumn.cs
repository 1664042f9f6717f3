/*
 * Animates a stack of cubes that grows as construction time is added. AddMimsSeconds advances a
 * counter capped at MimsSeconds, and Update turns the completed share into a number of cubes,
 * creating any that are missing and sizing each one so that lower cubes are full and the top one
 * is partial.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConstructionYardColumn
{
    public int MaxCubesCount = 0;
    private float currentMimsSeconds = 0.0f;

    private float timeAccuml = 0.0f;
    #region Constructors
    public ConstructionYardColumn( Transform cubesParent, GameObject constructionCubePrefab, Vector3 groundPosition, int cubesCount, float mimsSeconds)
    {
        this.Parent = cubesParent;
        this.ConstructionCubePrefab = constructionCubePrefab;
        this.MaxCubesCount = cubesCount;
        this.GroundPosition = groundPosition;
        this.MimsSeconds = mimsSeconds;
        this.ConstructionCubes = new List<GameObject>(MaxCubesCount);

        // The counter starts at one cube's share, so one full cube shows straight away: 10 seconds
        // over 5 cubes starts at 2, giving a completeness of 1.
        float secondsForAdd = MimsSeconds / MaxCubesCount;
        currentMimsSeconds = secondsForAdd;
    }
    #endregion

    #region Properties
    public Transform Parent { set; get; }
    public GameObject ConstructionCubePrefab { set; get; }
    public Vector3 GroundPosition { set; get; }

    public float MimsSeconds { set; get; }
    public bool IsCompleted
    {
        get
        {
            return MimsSeconds <= currentMimsSeconds;
        }
    }

    private List<GameObject> ConstructionCubes { set; get; }
    #endregion

    public void AddMimsSeconds(float dMimsSeconds)
    {
        currentMimsSeconds += dMimsSeconds;
        if (currentMimsSeconds > MimsSeconds)
        {
            currentMimsSeconds = MimsSeconds;
        }
    }

    public void Update(float dTime)
    {
        timeAccuml += dTime;
        // Example: 5 of 10 seconds with 5 cubes gives 2.5, so 3 cubes are active with scales 1, 1
        // and 0.5, since each loop pass takes 1 off.
        float cubeComletness = currentMimsSeconds / MimsSeconds * MaxCubesCount;
        int activeCubesCount = Mathf.CeilToInt(cubeComletness);

        int cubesForAdd = activeCubesCount - this.ConstructionCubes.Count;
        AddCubesToList(cubesForAdd);
        // Apply position and scale to active cubes
        for (int i = 0; i < activeCubesCount; ++i)
        {
            GameObject cube = this.ConstructionCubes[i];
            float scale = cubeComletness >= 1 ? 1 : cubeComletness;
            // Half the scale is added so that each cube's bottom sits at height i; cubes above the
            // first also circle with radius 0.1 in the horizontal plane, phased by i.
            cube.transform.position = GroundPosition + Vector3.up * i + Vector3.up * scale * 0.5f;
            if(i != 0)
                cube.transform.position += Vector3.forward * Mathf.Sin(timeAccuml * 1 + i) * 0.1f + Vector3.right * Mathf.Cos(timeAccuml * 1 + i) * 0.1f;

            cube.transform.localScale = Vector3.one * scale;
            --cubeComletness;
        }
    }

    private void AddCubesToList(int cubesCount)
    {
        for (int i = 0; i < cubesCount; ++i)
        {
            GameObject cube = GameObject.Instantiate(this.ConstructionCubePrefab) as GameObject;
            cube.transform.parent = Parent;
            // Each axis gets 0, 90 or 180 degrees, because the integer Random.Range excludes its
            // upper bound of 3.
            cube.transform.rotation = Quaternion.Euler(UnityEngine.Random.Range(0, 3) * 90, UnityEngine.Random.Range(0, 3) * 90, UnityEngine.Random.Range(0, 3) * 90);
            this.ConstructionCubes.Add(cube);
        }
    }
}
