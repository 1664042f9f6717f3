/*
 * Spawns a copy of a prefab at a spawn transform each time the structure found from a target
 * transform reports a collected collectible. Start resolves the defaults, finds the structure and
 * subscribes to its collected and destroyed events. The destroyed handler removes both
 * subscriptions, so the component stops reacting once the structure is gone.
 */
using System;
using UnityEngine;


public class OnCollectorCollectedSpawnPrefabComponent : MonoBehaviour
{
    public GameObject prefab;
    public Transform spawnTransform;
    public Transform targetStructure;
    
    
    public ICollectibleObjectsCollector Collector
    {
        get;
        set;
    }
    
    
	void Start ()
    {
        // Both the spawn point and the target structure default to this object's own transform,
        // whereas a missing prefab fails at start.
        if(spawnTransform == null)
        {
            spawnTransform = transform;
        }
        if(prefab == null)
        {
            throw new NullReferenceException("prefab");
        }
        if(targetStructure == null)
        {
            targetStructure = transform;
        }
        
        StructureComponent structureComponent = ObjectUtils.FindComponentUp<StructureComponent>(targetStructure);
        // Start throws if no StructureComponent is found from targetStructure, or if that
        // component's structure does not implement the collector interface.
        if(structureComponent == null)
        {
            throw new MissingComponentException("StructureComponent");
        }
        Collector = structureComponent.Structure as ICollectibleObjectsCollector;
        if(Collector == null)
        {
            throw new GameException("Struture is not ICollectibleObjectsCollector");
        }
        
        Collector.CollectibleCollected += Collector_CollectibleCollected;
        Collector.Destroyed += Collector_Destroyed;
	}

    private void Collector_Destroyed(object sender, EventArgs e)
    {
        Collector.CollectibleCollected -= Collector_CollectibleCollected;
        Collector.Destroyed -= Collector_Destroyed;
    }
    
    void Collector_CollectibleCollected(object sender, CollectibleCollectedEventArgs e)
    {
        Instantiate(prefab, spawnTransform.position, spawnTransform.rotation);
    }
}
