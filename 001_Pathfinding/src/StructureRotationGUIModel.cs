/*
 * Each action taken broadcasts a rotate-prebuild-structure message carrying the direction fixed at
 * construction, through a handler attached to the inherited action binding.
 */
using UnityEngine;

public class StructureRotationGUIModel : SimpleActionGUIModel
{
	public StructureRotationGUIModel(RotationDirection rotationDirection)
		: base()
	{
		RotationDirection = rotationDirection;
        ActionBinding.ActionTaken += RotateStructure;
	}

	private RotationDirection RotationDirection
	{
		get;
		set;
	}

	private void RotateStructure(object sender, ActionBindingEventArgs args)
	{
		Messenger.Broadcast(MessangerMessage.RotatePrebuildStructure, new RotationMessage(RotationDirection));
	}
}
