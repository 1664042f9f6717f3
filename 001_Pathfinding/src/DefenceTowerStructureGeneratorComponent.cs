/*
 * Creates a DefenceTower from three inspector data blocks, for the flame thrower, fear and slow
 * tower variants. The tower also gets target filtering through a predicate collection and a
 * character layer mask, a notification position and a sound source. Awake checks the required
 * references in each block and throws NullReferenceException naming the missing field. After
 * creating the tower, the component subscribes to its Destroyed event and removes that
 * subscription again inside the handler.
 */
using UnityEngine;


public class DefenceTowerStructureGeneratorComponent : StructureGeneratorComponent
{
	public DefenceTower.FlameThrowerData flameThrowerData;
	public DefenceTower.FearTowerData fearTowerData;
	public DefenceTower.SlowTowerData slowTowerData;
	public LayerMask charactersLayer;
	public CharacterPredicatesCollection targetsPredicate;
	public Transform notificationPosition;
	public Transform soundSource;

	private void Awake()
	{
		if(flameThrowerData.flameThrower== null)
			throw new System.NullReferenceException("flameThrowerData.flameThrower");
		if(flameThrowerData.flameThrowerBarrel == null)
			throw new System.NullReferenceException("flameThrowerData.flameThrowerBarrel");
		
		if(fearTowerData.fearTower== null)
			throw new System.NullReferenceException("fearTowerData.fearTower");
		if(fearTowerData.effectPosition== null)
			throw new System.NullReferenceException("fearTowerData.effectPosition");
		if(fearTowerData.effectPrefab== null)
			throw new System.NullReferenceException("fearTowerData.effectPrefab");	
		if(fearTowerData.animation== null)
			throw new System.NullReferenceException("fearTowerData.animation");
		if(fearTowerData.effectAnimation== null)
			throw new System.NullReferenceException("fearTowerData.effectAnimation");

		if(slowTowerData.slowTower== null)
			throw new System.NullReferenceException("slowTowerData.slowTower");
		if(slowTowerData.effectPosition== null)
			throw new System.NullReferenceException("slowTowerData.effectPosition");
		if(slowTowerData.effectPrefab== null)
			throw new System.NullReferenceException("slowTowerData.effectPrefab");
		if(slowTowerData.projectilePrefab== null)
			throw new System.NullReferenceException("slowTowerData.projectilePrefab");
		
		if(notificationPosition == null)
			throw new System.NullReferenceException("notificationPosition");
		// Defaults to this object's transform, so the tower always receives a sound position.
		if(soundSource == null)
			soundSource = transform;
	}

	protected override IStructure OnGenerateStructureData(GameObject gameObject, StructureOrientation orientation, IStructurePrebuildData prebuildData)
	{
		DefenceTower structure = new DefenceTower(gameObject, orientation, prebuildData,
			new Vector3Transform(notificationPosition),
			flameThrowerData, fearTowerData, slowTowerData, 
			new Vector3Transform(soundSource), targetsPredicate, charactersLayer);
		structure.Destroyed += DefenceTower_Destroyed;

		if(soundSource == null)
			soundSource = structure.GameObject.transform;
		return structure;
	}

	/// <summary>
	/// Only detaches itself from the sender, which is cast to IDestroyed.
	/// </summary>
	private void DefenceTower_Destroyed(object sender, System.EventArgs args)
	{
		IDestroyed destroyed = sender as IDestroyed;
		destroyed.Destroyed -= DefenceTower_Destroyed;
	}
}
