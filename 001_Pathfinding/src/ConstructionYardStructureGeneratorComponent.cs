/*
 * Builds a ConstructionYard for the building prefab to be constructed. It reads that prefab's
 * prebuild data and derives a builder limit when none is set. It turns each construction spot
 * transform into SpotData holding its position and rotation. These are passed to the yard with the
 * ghost, the build time and the demolish flag.
 */
using UnityEngine;

using Pathfinding;

[RequireComponent(typeof(ProxyStructurePrebuildDataProviderComponent))]
public class ConstructionYardStructureGeneratorComponent : StructureGeneratorComponent
{
	public GameObject buildingToConstructPrefab;
	public GameObject constructionGhost;
	public Transform[] constructionSpots;
	public float constructionMimsSeconds = 1.0f;
	public int maxBuildersCount=1;
	public bool demolishable=true;

	protected override IStructure OnGenerateStructureData(GameObject gameObject, StructureOrientation orientation, IStructurePrebuildData prebuildData)
	{
		if(buildingToConstructPrefab == null)
			throw new System.NullReferenceException("buildingToConstructPrefab");

		StructurePrebuildDataProviderComponent structurePrebuildComponent = buildingToConstructPrefab
			.GetComponent<StructurePrebuildDataProviderComponent>();
		if(structurePrebuildComponent == null)
			throw new MissingComponentException("StructurePrebuildDataProviderComponent");

		IStructurePrebuildData toConstructPrebuildData = structurePrebuildComponent.PrebuildData;

		// A value of zero or less means the limit is derived: valid cells in the margin mask minus
		// valid cells in the base mask. For example, 16 - 4 = 12 builders. The result is written
		// back into the field, so later calls reuse it.
		if(maxBuildersCount<=0)
		{
			int correctCellsCount = toConstructPrebuildData.BasePlacementMask.CellsCountOfType(CellState.Valid);
			int correctCellsWithMarginCount = toConstructPrebuildData.BasePlacementMaskWithMargin.CellsCountOfType(CellState.Valid);
			maxBuildersCount = correctCellsWithMarginCount - correctCellsCount;
		}
			
		SpotData[] urconstructionSpots = new SpotData[constructionSpots.Length];
		
		for (int i = 0; i < constructionSpots.Length; i++)
			urconstructionSpots[i] = new SpotData(new Vector3Transform(constructionSpots[i]), new QuaternionTransform(constructionSpots[i]));
		
		// With no spots the yard receives null rather than an empty array.
		if(urconstructionSpots.Length==0)
			urconstructionSpots = null;
		
		return new ConstructionYard(gameObject,orientation,  prebuildData, toConstructPrebuildData, 
			urconstructionSpots, 
			maxBuildersCount, constructionMimsSeconds, constructionGhost, demolishable);
	}
}
