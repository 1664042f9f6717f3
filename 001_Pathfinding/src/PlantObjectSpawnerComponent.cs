/*
 * Spawns prefabToSpawn from spawnOrigin on a timer whose length follows the linked plant's age.
 * The interval blends linearly from beginSpawnInterval for a newborn plant to lateSpawnInterval
 * for an adult. Each spawned rigidbody receives initialVelocity as an instant velocity change.
 */
using System;
using UnityEngine;

public class PlantObjectSpawnerComponent : MonoBehaviour {
	public	FruitPlantComponent			fruitPlant;
	public	GameObject					prefabToSpawn;
	public	Transform					spawnOrigin;
	public	Vector3						initialVelocity;
	public	float						beginSpawnInterval	= 10f;
	public	float						lateSpawnInterval	= 2f;
	
	
	private	Interval					SpawnInterval { get;set; }
	
	
	public void Awake()
	{
		SpawnInterval					= new Interval(beginSpawnInterval);
		// The first countdown starts at a random point within the opening interval.
		SpawnInterval.CurrentTimeLeft	= UnityEngine.Random.value*beginSpawnInterval;
		
		if(fruitPlant == null)
			throw new NullReferenceException("fruitPlant");
		
		if(spawnOrigin == null)
			spawnOrigin					= transform;
	}
	
	private void Update()
	{
		float	currentAgeRatio	= fruitPlant.AgeRate;
		float	remap			= currentAgeRatio;
		// With the defaults, AgeRate 0.5 gives 0.5 * 2 + 0.5 * 10 = 6 seconds.
		float	spawnRate		= remap*lateSpawnInterval + (1f - remap)*beginSpawnInterval;
		
		SpawnInterval.IntervalValue	= spawnRate;
		
		if(SpawnInterval.Update(Time.deltaTime) > 0)
		{
			GameObject	spawnedObject					= Instantiate(prefabToSpawn, spawnOrigin.position, spawnOrigin.rotation) as GameObject;
			
			if(spawnedObject.rigidbody != null)
			{
				spawnedObject.rigidbody.AddForce(initialVelocity, ForceMode.VelocityChange);
			}
		}
	}
}
