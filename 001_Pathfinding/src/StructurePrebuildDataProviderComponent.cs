using UnityEngine;

/// <summary>
/// Supplies the prebuild data (placement masks and options) of the structure prefab it sits on.
/// </summary>
public abstract class StructurePrebuildDataProviderComponent : MonoBehaviour
{
    /// <summary>
    /// Asks the subclass anew on every read, so the data follows the current GameRoot's config.
    /// </summary>
    public IStructurePrebuildData PrebuildData
    {
        get { return this.OnGetStructurePrebuildData(); }
    }

    protected abstract IStructurePrebuildData OnGetStructurePrebuildData();
}
