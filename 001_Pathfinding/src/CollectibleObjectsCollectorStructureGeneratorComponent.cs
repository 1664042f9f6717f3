/*
 * Creates a CollectibleObjectsCollector for the placed object. It is given the throwing point,
 * wrapped as an IVector3, the throwing radius, and the inspector list of collectible types it
 * should accept.
 */
using UnityEngine;


public class CollectibleObjectsCollectorStructureGeneratorComponent : StructureGeneratorComponent
{
	public Transform throwingPoint;
	public float throwingPointRadius;
	public CollectibleType[] collectedTypes;
	
	private CollectibleObjectsCollector CollectibleObjectsCollector
	{
		get;
		set;
	}
	
	protected override IStructure OnGenerateStructureData(GameObject gameObject, StructureOrientation orientation, IStructurePrebuildData prebuildData)
	{
		CollectibleObjectsCollector = new CollectibleObjectsCollector(gameObject,orientation, prebuildData,new Vector3Transform(throwingPoint),throwingPointRadius);
		CollectibleObjectsCollector.CollectibleTypes = collectedTypes;
		return CollectibleObjectsCollector;
	}
}
