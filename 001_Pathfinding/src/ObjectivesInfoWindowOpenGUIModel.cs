/*
 * On action, switches the game's user control state to the objectives window.
 */
using UnityEngine;

public class ObjectivesInfoWindowOpenGUIModel : BaseControlGUIModel
{
	public ObjectivesInfoWindowOpenGUIModel()
	{
		// NO OP
	}

	protected override void OnAction()
	{
		GameRoot.Instance.UserControlState = new ObjectivesWindowUserControlState();
	}
}
