/*
 * On action, enters placing mode with the plant cursors and planting sound. It then hands the
 * plant prefab to the structure selector at its smallest-angle orientation. The prefab must be
 * non-null, and the action condition always returns true.
 */
using System;
using UnityEngine;

public class PlantPlacingGUIModel : BaseControlGUIModel
{
	public PlantPlacingGUIModel(GameObject plantPrefab)
	{
		if(plantPrefab == null)
		{
			throw new System.ArgumentNullException("plantPrefab");
		}
		PlantPrefab = plantPrefab;
	}

	public GameObject PlantPrefab
	{
		get; 
		protected set;
	}

	protected override void OnAction()
	{
		GameRoot.Instance.UserControlState = new ObjectPlacingUserControlState(GameCursor.Plants, GameCursor.PlantsImpossible, SoundName.Planting);
		GameRoot.Instance.StructureSelector.ChangeStructure(PlantPrefab, StructureOrientation.smallestAngle);
	}

	protected override bool OnActionCondition()
	{
		return true;
	}
}
