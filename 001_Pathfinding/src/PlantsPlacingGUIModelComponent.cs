/*
 * Builds a plant-placing GUI model from the required plant prefab and then registers it.
 */
using UnityEngine;
using System;

public class PlantsPlacingGUIModelComponent : GUIModelComponent 
{
	public SeedsGUIModels registerSeedGUIModel = SeedsGUIModels.undefined;
	public GameObject plantPrefab;
	
    protected override void OnAwake()
	{
	    if(plantPrefab == null)
	        throw new ArgumentNullException("plantPrefab");
		
		GUIModel = new PlantPlacingGUIModel(plantPrefab);
		
		// With no registerName set, the seed enum's name is used, unless the enum is undefined. In
		// that case the name comes from a sibling name provider in base.OnAwake, or base.OnAwake
		// throws.
		if(string.IsNullOrEmpty(registerName) && registerSeedGUIModel != SeedsGUIModels.undefined)
			registerName = registerSeedGUIModel.ToString();

		base.OnAwake();
	}
}
