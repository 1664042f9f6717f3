/*
 * In Awake, places the structure described by a prefab on the terrain cell under this object,
 * using the set orientation, and keeps the result. If the grid system rejects the placement,
 * nothing is placed and no error is raised.
 */
using UnityEngine;


public class PlaceStructureComponent : MonoBehaviour
{
    public GameObject structurePrefab;
    public StructureOrientation orientation;
    
    
    private IStructure Structure
    {
        get;
        set;
    }
    
    
	void Awake()
    {
        Cell cell = GameRoot.Instance.TerrainGrid.GetCellAtPointUnsafe(transform.position);
        
        IStructurePrebuildData data = StructureUtils.ExtractStructurePrebuildData(structurePrefab);
        
        if(data == null)
        {
            throw new GameException("structurePrefab is not a prefab of a structure.");
        }
        
        if(GameRoot.Instance.GridSystem.IsPlacementValid(data, cell, orientation))
        {
            Structure = GameRoot.Instance.GridSystem.PlaceStructure(
                    data,
                    cell,
                    orientation);
        }
    }
}
