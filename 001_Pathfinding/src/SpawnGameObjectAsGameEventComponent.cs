/*
 * Runs once in Start. It picks a spawn point by spawnPositin, schedules a
 * CreateGameObjectGameEvent for prefab with a randomly deviated delay on the GameEventsManager,
 * and then destroys its own GameObject. Only Transform mode uses a rotation; the others use
 * identity. If a ground mode finds no valid cell, Start returns before scheduling and the
 * component stays in place.
 */
using System;
using UnityEngine;

public class SpawnGameObjectAsGameEventComponent: MonoBehaviour {
    public enum SpawnPosition {
        Transform,
        CenterOnGround,
        RandomOnGround, 
        Center
    }

    public SpawnGameObjectAsGameEventComponent.SpawnPosition spawnPositin;
    public Transform spawnTransform;
    public GameEventType spawnAsgameEventType;
    public GameObject prefab;

    public float timeToActivate;
    public float timeToActivateDeviation;
    public int randomTriesCount = 10;

    private IGameEvent GameEvent {
        get;
        set;
    }

    private void Start() {
        if (spawnTransform == null) {
            spawnTransform = transform;
        }

        Vector3 spawnPosition = Vector3.zero;
        Quaternion spawnRotation = Quaternion.identity;

        if (spawnPositin == SpawnGameObjectAsGameEventComponent.SpawnPosition.Transform) {
            spawnPosition = spawnTransform.position;
            spawnRotation = spawnTransform.rotation;
        }

        if (spawnPositin == SpawnGameObjectAsGameEventComponent.SpawnPosition.CenterOnGround) {
            TerrainGrid terrainGrid = GameRoot.Instance.TerrainGrid;

            // Middle cell by integer halving: xRes 64 and zRes 48 give cell (32, 24), and an odd 5
            // gives 2.
            int x = terrainGrid.gridData.xRes / 2;
            int z = terrainGrid.gridData.zRes / 2;

            if (!terrainGrid.GetCellCenterPoint(new Cell(x, z), out spawnPosition)) {
                return;
            }
        }

        if (spawnPositin == SpawnGameObjectAsGameEventComponent.SpawnPosition.RandomOnGround) {
            TerrainGrid terrainGrid = GameRoot.Instance.TerrainGrid;

            if (!this.GetRandomValidCellCenter(randomTriesCount, out spawnPosition)) {
                return;
            }
        }

        if (spawnPositin == SpawnGameObjectAsGameEventComponent.SpawnPosition.Center) {
            TerrainGrid terrainGrid = GameRoot.Instance.TerrainGrid;
            int x = terrainGrid.gridData.xRes / 2;
            int z = terrainGrid.gridData.zRes / 2;
            
            // Unlike CenterOnGround, a missing ground point falls back to the cell's XZ centre
            // instead of aborting.
            if (!terrainGrid.GetCellCenterPoint(new Cell(x, z), out spawnPosition)) {
                spawnPosition = terrainGrid.GetCellCenterXZ(new Cell(x, z));
            }
        }

        // The delay is jittered by MathUtils.RandomDeviation using timeToActivateDeviation.
        float timeToActivate = MathUtils.RandomDeviation(this.timeToActivate, timeToActivateDeviation);

        IGameEvent spawnGameEvent = new CreateGameObjectGameEvent(spawnAsgameEventType, timeToActivate, prefab, new Vector3Wrapper(spawnPosition), new QuaternionWrapper(spawnRotation));
        GameRoot.Instance.GameEventsManager.Add(spawnGameEvent);

        ObjectUtils.Destroy(gameObject);
    }

    /// <summary>
    /// Samples up to tries random cells and returns the first with a ground point; Random.Range
    /// excludes the upper bound, so indices stay inside the grid. With tries of zero or less, or if
    /// every sample misses, it returns false and Vector3.zero.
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
}
