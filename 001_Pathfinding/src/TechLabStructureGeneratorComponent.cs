using UnityEngine;

/// <summary>
/// Turns a placed lab into a TechLab structure; its electricity notification shows at notificationPosition.
/// </summary>
public class TechLabStructureGeneratorComponent : StructureGeneratorComponent
{
    public Transform notificationPosition;

    protected override IStructure OnGenerateStructureData(GameObject gameObject, StructureOrientation orientation, IStructurePrebuildData prebuildData)
    {
        return new TechLab(gameObject, orientation, prebuildData, new Vector3Transform(notificationPosition));
    }
}
