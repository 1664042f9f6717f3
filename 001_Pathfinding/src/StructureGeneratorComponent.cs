using UnityEngine;

/// <summary>
/// Put on a structure prefab to build its own IStructure when GridSystem places it; without one,
/// GridSystem builds a plain Structure.
/// </summary>
public abstract class StructureGeneratorComponent : MonoBehaviour
{
    /// <summary>
    /// The structure built by GenerateStructureData; null before that.
    /// </summary>
    public IStructure Structure { get; protected set; }

    /// <summary>
    /// Builds the structure for the placed gameObject and keeps it as Structure.
    /// </summary>
    public IStructure GenerateStructureData(GameObject gameObject, StructureOrientation orientation, IStructurePrebuildData prebuildData)
    {
        this.Structure = this.OnGenerateStructureData(gameObject, orientation, prebuildData);
        return this.Structure;
    }

    /// <summary>
    /// Builds a plain Structure; subclasses that need their own structure type override this.
    /// </summary>
    protected virtual IStructure OnGenerateStructureData(GameObject gameObject, StructureOrientation orientation, IStructurePrebuildData prebuildData)
    {
        return new Structure(gameObject, orientation, prebuildData);
    }
}
