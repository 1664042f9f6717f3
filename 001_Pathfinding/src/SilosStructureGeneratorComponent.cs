/*
 * Builds a Silos structure from inspector-set upgrade technology names, per-level upgrade times
 * and per-level storage space.
 */
using UnityEngine;

public class SilosStructureGeneratorComponent : StructureGeneratorComponent
{
    public TechnologyName[] levelUpgradesTechnologyNames;
    public float[] upgradeTimeToNextLevel = new float[] { 1f };
    public int[] storageSpaceByLevel = new int[] { 10, 15, 20 };

    protected override IStructure OnGenerateStructureData(GameObject gameObject,
        StructureOrientation orientation, IStructurePrebuildData prebuildData)
    {
        Silos silos = new Silos(gameObject, orientation, prebuildData, levelUpgradesTechnologyNames, upgradeTimeToNextLevel, storageSpaceByLevel);
        return silos;
    }
}
