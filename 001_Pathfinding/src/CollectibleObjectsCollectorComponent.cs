/*
 * Passes objects that stay inside a trigger to the structure's collector. Awake makes sure
 * collectingTrigger has a TriggerEventsComponent and subscribes to its stay event. Each stay
 * callback hands any live collectible found on the other object to the
 * ICollectibleObjectsCollector, but only while that collector is working.
 */
using UnityEngine;


public class CollectibleObjectsCollectorComponent : MonoBehaviour
{
	public GameObject collectingTrigger;
	
	private ICollectibleObjectsCollector collector;

	private void Awake()
	{
		TriggerEventsComponent triggerEventsComponent = collectingTrigger.GetComponent<TriggerEventsComponent>();
		// Adds the event relay when the trigger object lacks one, so the subscription below always
		// has a source.
		if(triggerEventsComponent == null)
			triggerEventsComponent = collectingTrigger.AddComponent<TriggerEventsComponent>();
		
		triggerEventsComponent.TriggerStay += collectingTrigger_TriggerStay;
	}

	void collectingTrigger_TriggerStay (object sender, TriggerStayEventArgs args) 
	{
		// Looked up on the first callback and cached, not in Awake.
		ICollectibleObjectsCollector collector = GetCollector();
		if(!collector.IsWorking)
			return;
		GameObject otherGameObject = args.Other.gameObject;
		CollectibleObjectComponent collectibleObjectComponent= otherGameObject.GetComponent<CollectibleObjectComponent>();
		if(collectibleObjectComponent != null)
		{
			ICollectibleObject collectibleObject = collectibleObjectComponent.CollectibleObject;
			if(collectibleObject!=null && !collectibleObject.IsDestroyed)
				collector.CollectCollectible(collectibleObject);
		}
	}
	
	/// <summary>
	/// Searches up the hierarchy from this transform for a StructureComponent. It throws
	/// GameException when that structure is not an ICollectibleObjectsCollector.
	/// </summary>
	private ICollectibleObjectsCollector GetCollector()
	{
		if(collector != null)
			return collector;
		
		StructureComponent structureComponent = ObjectUtils.FindComponentUp<StructureComponent>(transform);
		collector = structureComponent.Structure as ICollectibleObjectsCollector;
		if(collector == null)
			throw new GameException("Structure is not ICollectibleObjectsCollector or missing");
		return collector;	
	}

}
