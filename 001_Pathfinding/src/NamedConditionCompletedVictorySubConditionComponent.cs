/*
 * Waits for a named-condition message whose name equals conditionName exactly, then sets the state
 * to signalAs. The text shows the awaited name from the start, and messages with other names are
 * ignored.
 */
using UnityEngine;

public class NamedConditionCompletedVictorySubConditionComponent : IVictorySubConditionComponent
{
	public string conditionName = "ConditionName";
	public bool signalOnce;
	public ObjectiveState signalAs	= ObjectiveState.Victory;

	public string format = "Waiting for named condition with name {0}";
	public string formatKey = string.Empty;

	protected sealed override void OnStart()
	{
		if (string.IsNullOrEmpty(formatKey) == false)
		{
			format = GameRoot.Instance.TextManager.GetText(formatKey);
		}

		base.OnStart();

		Messenger.AddListener<NamedConditionMessage>(MessangerMessage.NamedConditionCompleted, Messenger_NamedConditionCompleted);

		text.SetByPassReadOnly(string.Format(format, conditionName));
	}

	private void Messenger_NamedConditionCompleted(NamedConditionMessage message)
	{
		if (message.Name == conditionName)
		{
			NamedConditionSignaled();
		}
	}

	private void NamedConditionSignaled()
	{
		// With signalOnce, only the first matching message changes the state, unless signalAs
		// itself is Unresolved.
		if (signalOnce == true && VictoryConditionState != global::ObjectiveState.Unresolved)
		{
			return;
		}

		VictoryConditionState = signalAs;
	}
}
