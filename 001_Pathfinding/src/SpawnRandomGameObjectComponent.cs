/*
 * When the object wakes, picks one entry of spawnableObjects at random, with a chance proportional
 * to its probabilityWeight. It then instantiates that entry's prefab at spawnPoint, which falls
 * back to this object's transform.
 */
using System;
using UnityEngine;

public class SpawnRandomGameObjectComponent : MonoBehaviour
{
    [Serializable]
    public class GameObjectToSpawnData
    {
        public GameObject prefab;
        public float probabilityWeight = 1f;
    }

    public GameObjectToSpawnData[] spawnableObjects;

	public Transform spawnPoint;

	private void Awake()
	{
		if(spawnPoint == null)
		{
			spawnPoint = transform;
		}

		SpawnObject();
	}

    private float GetSummedWeights()
    {
        float summedWeights = 0f;

        foreach (var go in spawnableObjects)
        {
            summedWeights += go.probabilityWeight;

            // Every entry is checked during summing, before the roll. A single null prefab stops
            // the spawn even if that entry would not have been chosen.
            if (go.prefab == null)
            {
                throw new GameException("null prefab encountered");
            }
        }

        return summedWeights;
    }

    private void SpawnObject()
    {
        float summedWeights = GetSummedWeights();

        // A total weight of zero, which includes an empty array, spawns nothing.
        if(summedWeights == 0)
        {
            return;
        }

        var rand = UnityEngine.Random.Range(0f, summedWeights);

        // The loop walks from the last entry, subtracting each weight until the remaining sum is
        // at or below the roll. Example: weights 1 and 3 (sum 4) with a roll of 2.5 leave 1 after
        // the last entry, so entry 1 spawns. A roll of 0.5 goes on to entry 0, where the sum
        // reaches 0.
        for (var i = spawnableObjects.Length - 1; i >= 0; i--)
        {
            var prefabData = spawnableObjects[i];

            summedWeights -= prefabData.probabilityWeight;

            if (summedWeights <= rand)
            {
                Instantiate(prefabData.prefab, spawnPoint.position, spawnPoint.rotation);
                return;
            }
        }
    }
}
