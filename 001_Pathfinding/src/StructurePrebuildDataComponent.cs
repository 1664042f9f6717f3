using UnityEngine;

/// <summary>
/// Prebuild data of an ordinary structure prefab, set in the inspector. The defaults match the
/// config's structure defaults; the cell size always comes from the config, so masks fit the grid.
/// </summary>
public class StructurePrebuildDataComponent : StructurePrebuildDataProviderComponent
{
    /// <summary>
    /// Empty means the prefab's name.
    /// </summary>
    public string structureName = string.Empty;
    public GameObject ghostPrefab;

    public float maxOverflow = 0.25f;
    public float maxUnderflow = 0.5f;
    public int placementMargin = 0;
    public bool unwalkableMask = true;
    public bool reverseUnwalkableMask = false;
    public bool allignToTerrain = false;
    public Vector3 randomOrientation = Vector3.zero;
    public float minScale = 1.0f;
    public float maxScale = 1.0f;
    public bool canBePlacedOutsideRange = false;
    public uint pathfindingTag = 0;

    protected override IStructurePrebuildData OnGetStructurePrebuildData()
    {
        string name = string.IsNullOrEmpty(this.structureName) ? this.gameObject.name : this.structureName;

        return new StructurePrebuildData(name, this.gameObject, GameRoot.Instance.Config.CellSize,
            this.maxOverflow, this.maxUnderflow, this.placementMargin, this.unwalkableMask, this.reverseUnwalkableMask,
            this.allignToTerrain, this.randomOrientation, this.minScale, this.maxScale, this.canBePlacedOutsideRange,
            this.pathfindingTag, this.ghostPrefab);
    }
}
