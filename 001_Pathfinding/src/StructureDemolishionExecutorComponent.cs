/*
 * Installs its own demolition routine on the structure: spawn an effect chosen by structure level,
 * then destroy the structure either at once or after destroyDelay seconds. Start sets
 * ExecuteDemolishion as the structure's DemolishionExecutor and disables the component.
 * ExecuteDemolishion enables it only when a delay must be counted down in Update.
 */
using UnityEngine;

public class StructureDemolishionExecutorComponent : MonoBehaviour
{
    public GameObject[] demolishionEffectPrefabs;

    public float destroyDelay;

    private IStructure Structure { get; set; }

    private bool PerformingDemolishion { get; set; }

    #region Unity callbacks

    private void Start()
    {
        Structure = ObjectUtils.SafeGetComponent<StructureComponent>(gameObject).Structure;
        Structure.DemolishionExecutor = ExecuteDemolishion;

        // The component stays disabled, so Update does not run until a delayed demolition has
        // begun.
        enabled = false;
    }

    #endregion

    private void ExecuteDemolishion()
    {
        // Calls made after the first are ignored, because the flag is never reset.
        if (PerformingDemolishion)
        {
            return;
        }

        PerformingDemolishion = true;

        InitiateDemolishionEffect();

        if (destroyDelay > 0)
        {
            enabled = true;
        }
        else
        {
            DestroyStructure();
        }
    }

    #region Unity callbacks

    private void Update()
    {
        if (!PerformingDemolishion)
        {
            return;
        }

        // The countdown consumes the destroyDelay field itself.
        destroyDelay -= Time.deltaTime;

        if (destroyDelay <= 0)
        {
            DestroyStructure();
        }
    }

    #endregion

    private void DestroyStructure()
    {
        enabled = false;
        Structure.Destroy();
    }

    private void InitiateDemolishionEffect()
    {
        if (demolishionEffectPrefabs.Length == 0)
        {
            return;
        }

        // The level is clamped to at least 1 and the index to the last prefab. Example with three
        // prefabs: levels 0 and 1 use index 0, level 2 uses index 1, and level 5 uses index 2.
        int structureLevel = Mathf.Max(Structure.Level, 1);
        int effectPrefabIndex = Mathf.Min(demolishionEffectPrefabs.Length - 1, structureLevel - 1);
        var demolishionEffectPrefab = demolishionEffectPrefabs[effectPrefabIndex];
        var effectPosition = Structure.GameObject.transform.position;

        Instantiate(demolishionEffectPrefab, effectPosition, Quaternion.identity);
    }
}
