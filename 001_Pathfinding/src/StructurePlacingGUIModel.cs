/*
 * On action, enters placing mode with the construction cursors and placement sound. It then passes
 * the structure prefab to the structure selector at the smallest-angle orientation. The prefab is
 * required, and the action condition defers to the base, which allows it.
 */
using System;
using UnityEngine;

public class StructurePlacingGUIModel : BaseControlGUIModel
{
	public StructurePlacingGUIModel(GameObject structurePrefab)
	{
		if(structurePrefab == null)
		{
			throw new System.ArgumentNullException("structurePrefab");
		}
		StructurePrefab = structurePrefab;
	}

	public GameObject StructurePrefab
	{
		get; 
		protected set;
	}

	protected override void OnAction()
	{
		base.OnAction();

		GameRoot.Instance.UserControlState = new ObjectPlacingUserControlState(GameCursor.Construct, GameCursor.ConstructImpossible, SoundName.ConstructionPlace);
		GameRoot.Instance.StructureSelector.ChangeStructure(StructurePrefab, StructureOrientation.smallestAngle);
	}
	
	protected override bool OnActionCondition()
	{
		return base.OnActionCondition();
	}
}
