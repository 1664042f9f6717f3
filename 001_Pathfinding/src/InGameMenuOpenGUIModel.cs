/*
 * On action, switches the game's user control state to the in-game menu.
 */
using UnityEngine;

public class InGameMenuOpenGUIModel : BaseControlGUIModel
{
	public InGameMenuOpenGUIModel()
	{
	}

	protected override void OnAction()
	{
		GameRoot.Instance.UserControlState = new InGameMenuUserControlState();
	}
}
