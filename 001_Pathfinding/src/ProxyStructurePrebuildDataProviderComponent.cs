using UnityEngine;

/// <summary>
/// Supplies the prebuild data of another prefab, wrapped in a proxy whose Prefab is this object.
/// </summary>
public class ProxyStructurePrebuildDataProviderComponent : StructurePrebuildDataProviderComponent
{
    public GameObject structurePerefab;

    public bool setUnwalkableAsPlacement = true;

    protected override IStructurePrebuildData OnGetStructurePrebuildData()
    {
        StructurePrebuildDataProviderComponent prebuildDataProvider =
            this.structurePerefab.GetComponent<StructurePrebuildDataProviderComponent>();

        IStructurePrebuildData prebuildData;
        // Uses the target's own provider when it has one, otherwise builds default data from the
        // prefab.
        if (prebuildDataProvider != null)
        {
            prebuildData = prebuildDataProvider.PrebuildData;
        }
        else
        {
            prebuildData = new StructurePrebuildData(this.structurePerefab, null);
        }

        return new StructurePrebuildDataProxy(prebuildData, this.setUnwalkableAsPlacement)
        {
            Prefab = this.gameObject
        };
    }
}
