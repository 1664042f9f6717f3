/*
 * Broadcasts a completed named-condition message with the configured name once, when the object
 * starts. An unset name sends an empty string.
 */
using UnityEngine;

public class InvokeNamedConditionMessageComponent : MonoBehaviour {
	#region Fields

	public string namedConditionName = string.Empty;

	#endregion

	#region UnityMethods

	private void Start() {
		Messenger.Broadcast(MessangerMessage.NamedConditionCompleted, new NamedConditionMessage(namedConditionName));
	}

	#endregion
}
