/*
 * Broadcasts a CancelAction message once the base action-ended hook has run.
 */
using UnityEngine;

public class CancelGUIModel : BaseControlGUIModel
{
	public CancelGUIModel()
	{
	}

	protected override void OnActionTakenEnded()
	{
		base.OnActionTakenEnded();
		Messenger.Broadcast(MessangerMessage.CancelAction, new CancelActionMessage());
	}
}
