/*
 * Creates a DelegatedConstructionYard whose free-cells and add-work-seconds delegates always
 * return true.
 */
using UnityEngine;


public class DelegatedConstructionYardStructureGeneratorComponent : StructureGeneratorComponent
{
	public Transform[] constructionSpots;
	
	protected override IStructure OnGenerateStructureData(GameObject gameObject, StructureOrientation orientation, IStructurePrebuildData prebuildData)
	{
		DelegatedConstructionYard structure = new DelegatedConstructionYard(gameObject,orientation,  prebuildData);
		structure.HasFreeCellsDelegate = delegate { return true; };
		structure.AddWorkSecondsDelegate = delegate { return true; };
		return structure;
	}

}
