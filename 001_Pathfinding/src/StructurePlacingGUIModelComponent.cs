/*
 * Builds a structure-placing GUI model from the required prefab and then registers it.
 */
using UnityEngine;
using System;

public class StructurePlacingGUIModelComponent : GUIModelComponent 
{
	public StructuresGUIModels registerStructureGUIModel = StructuresGUIModels.undefined;
	public GameObject structurePrefab;

    protected override void OnAwake()
    {
        if (structurePrefab == null)
            throw new ArgumentNullException("structurePrefab");

		GUIModel = new StructurePlacingGUIModel(structurePrefab);
		
		// With no registerName set, the structure enum's name is used, unless the enum is
		// undefined. In that case the name comes from a sibling name provider in base.OnAwake, or
		// base.OnAwake throws.
		if(string.IsNullOrEmpty(registerName) && registerStructureGUIModel != StructuresGUIModels.undefined)
			registerName = registerStructureGUIModel.ToString();

		base.OnAwake();
	}
}
