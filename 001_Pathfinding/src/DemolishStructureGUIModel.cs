/*
 * Demolishes one structure, fixed at construction, when the action-ended hook runs; a null
 * structure is rejected up front.
 */
using UnityEngine;
using System;

public class DemolishStructureGUIModel : BaseControlGUIModel
{
	public DemolishStructureGUIModel(IStructure targetStructure)
	{
		if(targetStructure == null)
		{
			throw new System.ArgumentNullException("targetStructure");
		}

		TargetStructure = targetStructure;

	}

	private IStructure TargetStructure
	{
		get;
		set;
	}

	protected override void OnActionTakenEnded()
	{
		TargetStructure.Demolish();
	}

}
