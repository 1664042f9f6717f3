/*
 * On action, switches the game's user control state to the island info window.
 */
using UnityEngine;

public class IslandInfoWindowOpenGUIModle : BaseControlGUIModel
{
	public IslandInfoWindowOpenGUIModle()
	{
		// NO OP
	}

	protected override void OnAction()
	{
		GameRoot.Instance.UserControlState = new IslandInfoWindowUserControlState();
	}
}
