/*
 * Periodically tries to spawn a prefab inside a random existing structure whose prefab is listed
 * in targetStructures. Each elapsed refresh interval rolls once against spawnProbability. A
 * successful roll picks one matching structure uniformly at random. The prefab is then
 * instantiated at that structure's position plus its entry's offset, rotated by the structure's
 * rotation, with identity rotation of its own.
 */
using System;
using UnityEngine;

public class GenericObjectSpawnInsideStructureComponent : MonoBehaviour
{
    [Serializable]
    public class StructureSpawnData
    {
        public GameObject structurePrefab;
        public Vector3 shiftFromOrigin;
    }

    public GameObject prefab;
    public StructureSpawnData[] targetStructures;

    public float refreshInterval = 1.0f;

    public float spawnProbability = 0.5f;

    private Interval SpawnProbabilityInterval { get; set; }

    // Use this for initialization
    void Awake()
    {
        if (this.prefab == null)
        {
            throw new NullReferenceException("prefab");
        }

        this.SpawnProbabilityInterval = new Interval(this.refreshInterval);
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.deltaTime == 0)
        {
            return;
        }

        var tmp_refreshIntervals = this.SpawnProbabilityInterval.Update(Time.deltaTime);

        // One roll per elapsed interval, so a long frame can trigger several spawn attempts.
        while (tmp_refreshIntervals > 0)
        {
            tmp_refreshIntervals--;

            // Random.value lies in [0,1] inclusive, so spawnProbability 1 always passes and 0.5
            // passes about half the time.
            if (UnityEngine.Random.value <= this.spawnProbability)
            {
                this.TrySpawnObject();
            }
        }
    }

    private void TrySpawnObject()
    {
        IStructure[] possibleStructures = GameRoot.Instance.StructuresCollection.FindStructures<IStructure>(x =>
        {
            return Array.Exists(this.targetStructures, y => y.structurePrefab == x.PrebuildData.Prefab);
        });

        // With no matching structure the attempt is simply skipped.
        if (possibleStructures.Length > 0)
        {
            var structureIndex = UnityEngine.Random.Range(0, possibleStructures.Length);
            var spawnPlaceStructure = possibleStructures[structureIndex];

            // If several entries share a prefab, the first entry's offset is used.
            var tmp_targetStructure = Array.Find(this.targetStructures, x => x.structurePrefab == spawnPlaceStructure.PrebuildData.Prefab);

            // The offset is in the structure's local frame: shift (0,0,1) on a structure rotated
            // 90° about Y lands one unit along world +X.
            Vector3 tmp_finalPosition = spawnPlaceStructure.Position + spawnPlaceStructure.Rotation * tmp_targetStructure.shiftFromOrigin;

            var obj = Instantiate(this.prefab, tmp_finalPosition, Quaternion.identity) as GameObject;
        }
    }
}
