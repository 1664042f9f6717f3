/*
 * At start, gathers every structure whose prebuild prefab appears in structuresPrefab and picks up
 * to count of them in random order with no repeats. It creates one child observer per pick. Each
 * observer is a SpawnOnStructureAtCellDestroyedComponent set to Target mode on the picked
 * structure's cell, so prefab appears at that cell's centre when the structure is destroyed.
 */
using UnityEngine;

/// <summary>
/// <see cref="SpawnOnStructuresDestroyedComponent"/> represents a component that picks up to <see cref="count"/>
/// random structures built from <see cref="structuresPrefab"/> and spawns a prefab when any of them is destroyed.
/// </summary>
public class SpawnOnStructuresDestroyedComponent : MonoBehaviour
{
    public GameObject[] structuresPrefab;
    public GameObject prefab;
    public int count = 1;

    #region Unity callbacks

    private void Start()
    {
        var allStructures = GameRoot.Instance.StructuresCollection.GetStructuresCollection();
        var structuresWithSpecifiedPrefabs = allStructures
            .ToArray(x => structuresPrefab.Contains(x.PrebuildData.Prefab));

        var structuresIndexes = MathUtils.RandomIndexesNoDuplicates(structuresWithSpecifiedPrefabs.Length);
        // Example: if count is 3 and 5 indexes are returned, 3 structures are selected. If count
        // is 7, all 5 are selected. With no matching structures, no observers are created.
        var selectedStructures = new IStructure[Mathf.Min(count, structuresIndexes.Length)];

        for (int i = 0; i < selectedStructures.Length; i++)
        {
            selectedStructures[i] = structuresWithSpecifiedPrefabs[structuresIndexes[i]];
        }

        foreach (var selectedStructure in selectedStructures)
        {
            var observerGameObject = new GameObject("SpawnOnStructureAtCellDestroyed");
            // As children of this object, the observers are destroyed along with it.
            observerGameObject.transform.parent = transform;
            observerGameObject.transform.localPosition = Vector3.zero;

            var observerComponent = observerGameObject.AddComponent<SpawnOnStructureAtCellDestroyedComponent>();
            // These fields are set right after AddComponent. The observer reads them in its Start,
            // which runs later, so it sees the configured values.
            observerComponent.spawnTransformMode = TransformMode.Target;
            observerComponent.targetCell = selectedStructure.Cell;
            observerComponent.prefab = prefab;
        }
    }

    #endregion
}
