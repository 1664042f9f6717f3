/*
 * Saves and restores placed structures for the level data serializer manager, which it registers
 * with in Awake. Saving finds every structure and records its prefab name, cell, grid orientation,
 * rotation, scale and level, plus its age when it carries a FruitPlantComponent. Loading looks the
 * prefab name up in serializablePrefabs, places the structure on the grid from the stored data,
 * and then reapplies the age and level.
 */
using System;
using UnityEngine;

public class StructureObjectData
{
	/// <summary>
	/// An instance built empty gets a scale of one rather than Vector3's zero.
	/// </summary>
	public StructureObjectData ()
	{
		this.Scale = Vector3.one;
	}

	public StructureObjectData (IStructure structure)
	{
		StructureOrientation = structure.StructureOrientation;
		Cell = structure.Cell;
		// Rotation is stored as Euler angles in degrees and turned back into a quaternion by
		// OrientationAsQuaternion.
		Orientation = structure.GameObject.transform.rotation.eulerAngles;
		Scale = structure.GameObject.transform.localScale;
		Level = structure.Level;
	}

	public StructureOrientation StructureOrientation {
		get;
		set;
	}

	public Cell Cell {
		get;
		set;
	}

	public Vector3 Orientation {
		get;
		set;
	}

	public Vector3 Scale {
		get;
		set;
	}

	public int Level {
		get;
		set;
	}

	public Quaternion OrientationAsQuaternion ()
	{
		return Quaternion.Euler (Orientation);
	}
}

public class PlantObjectData : StructureObjectData
{
	public PlantObjectData ()
	{
	}

	public PlantObjectData (IStructure structure, float age)
		: base (structure)
	{
		this.Age = age;
	}

	public float Age {
		get;
		set;
	}
}
	
public class StructureLevelDataLoaderComponent : MonoBehaviour, ILevelObjectDataLoader
{
	public GameObject[] serializablePrefabs;
	
	private void Awake ()
	{
		GameRoot.Instance.LevelDataSerializersManager.AddSerializer (this);
	}
	#region ILevelObjectDataLoader implementation

	public Type[] SupportedTypes {
		get {
			// Includes Vector3, the type of the Orientation and Scale properties.
			return new Type[] { typeof(StructureObjectData), typeof(PlantObjectData), typeof(Vector3) };
		}
	}

	public bool CanLoad (SerializableLevelObjectData obj)
	{
		// Also accepts PlantObjectData, since it derives from StructureObjectData.
		return obj.ObjectData is StructureObjectData;
	}

	public object Load (SerializableLevelObjectData obj)
	{
		return RecreateStructure (obj);
	}

	public SerializableLevelObjectData[] GetSerializationObjects ()
	{
		var structures = GameRoot.Instance.StructuresCollection.FindStructures<IStructure> ();
		var array = structures.Convert<IStructure, SerializableLevelObjectData> (x => {
			return ConvertStructureToSerializableLevelObjectData (x);
		});
		return array;
	}
	#endregion 

	private SerializableLevelObjectData ConvertStructureToSerializableLevelObjectData (IStructure structure)
	{
		var fruitPlant = structure.GameObject.GetComponent<FruitPlantComponent> ();
		// The subtype is chosen by component: a structure with a FruitPlantComponent becomes
		// PlantObjectData carrying its current age.
		StructureObjectData objectData = fruitPlant != null ? new PlantObjectData (structure, fruitPlant.CurrentAge) : new StructureObjectData (structure);
		// The prefab name is the key that RecreateStructure uses to find the prefab again.
		var serializedGameObject = new SerializableLevelObjectData (structure.PrebuildData.Prefab.name, objectData);
		return serializedGameObject;
	}

	private IStructure RecreateStructure (SerializableLevelObjectData serializedStructure)
	{
		var objectData = serializedStructure.ObjectData as StructureObjectData;
		var prebuildData = FindStructurePrebuildData (serializedStructure.PrefabName);
		var structure = GameRoot.Instance.GridSystem.PlaceStructure (prebuildData,
																	 objectData.Cell,
																	 objectData.StructureOrientation,
																	 objectData.OrientationAsQuaternion (),
																	 objectData.Scale);
		if (objectData is PlantObjectData) {
			var plant = structure.GameObject.SafeGetComponent<FruitPlantComponent> ();
			plant.CurrentAge = (objectData as PlantObjectData).Age;
		}
		// A stored level of 0 leaves whatever level PlaceStructure gave the structure.
		if (objectData.Level != 0) {
			structure.Level = objectData.Level;
		}
		return structure;
	}

	private IStructurePrebuildData FindStructurePrebuildData (string name)
	{
		// Matches by exact name; when names are duplicated, the first match in the array wins.
		var prefab = Array.Find (serializablePrefabs, x => x.name == name);
		if (prefab == null) {
			throw new GameException ("Missing struture prefab of name: " + name);
		}
		var provider = prefab.SafeGetComponent<StructurePrebuildDataProviderComponent> ();
		var prebuildData = provider.PrebuildData;
		return prebuildData;
	}
}
