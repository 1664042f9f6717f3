/*
 * Places a structure from a prefab on the terrain cell under this action's position, facing the
 * given orientation, through the grid system. It keeps the placed structure so cleanup can destroy
 * it.
 */
using UnityEngine;

public class PlaceStructureCutsceneActionComponent : ICutsceneActionComponent
{
    public GameObject structurePrefab;

    public StructureOrientation orientation;

    private IStructure Structure
    {
        get;
        set;
    }

    public bool destroyOnCleanUp;

    protected override void OnDoAction(ICutsceneController controller)
    {
        base.OnDoAction(controller);

        Cell placementCell = GameRoot.Instance.TerrainGrid.GetCellAtPointUnsafe(this.transform.position);

        // The prebuild data is taken from the prefab itself; a prefab with none throws before
        // anything is placed.
        IStructurePrebuildData prebuildData = StructureUtils.ExtractStructurePrebuildData(this.structurePrefab);

        if(prebuildData == null)
        {
            throw new GameException("structurePrefab is not a prefab of a structure.");
        }

        this.Structure = GameRoot.Instance.GridSystem.PlaceStructure(prebuildData, placementCell, this.orientation);
    }

    protected override void OnCleanUp()
    {
        base.OnCleanUp();

        // The structure is destroyed on cleanup only when destroyOnCleanUp is set; a
        // structure destroyed in play is skipped.
        if(destroyOnCleanUp && Structure != null && !Structure.IsDestroyed)
        {
            Structure.Destroy();
        }

        // Clearing the reference on every cleanup stops a repeated cleanup from touching the same
        // structure.
        Structure = null;
    }
}
