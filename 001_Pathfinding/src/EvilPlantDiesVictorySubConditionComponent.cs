/*
 * Marks the objective as won when any character carrying an EvilPlantCharacterComponent on its
 * agent root dies. The objective text is shown from OnStart, and death messages for other
 * characters are ignored.
 */
using UnityEngine;

public class EvilPlantDiesVictorySubConditionComponent : IVictorySubConditionComponent
{
	public bool signalOnce;

	public string format = "Investigate Evil plant innards";
	public string formatKey = string.Empty;

	protected sealed override void OnStart()
	{
		if (string.IsNullOrEmpty(formatKey) == false)
		{
			format = GameRoot.Instance.TextManager.GetText(formatKey);
		}

		base.OnStart();

		text.SetByPassReadOnly(string.Format(format));

		Messenger.AddListener<CharacterDiesMessage>(MessangerMessage.CharacterDies, CharacterDies);
	}

	private void CharacterDies(CharacterDiesMessage message)
	{
		var evilPlantCharacterComponent = message.Character.AgentRoot.GetComponent<EvilPlantCharacterComponent>();
		if (evilPlantCharacterComponent == null)
		{
			return;
		}

		// With signalOnce, a resolved state is left untouched by later deaths.
		if (signalOnce == true && VictoryConditionState != global::ObjectiveState.Unresolved)
		{
			return;
		}

		text.SetByPassReadOnly(string.Format(format));
		VictoryConditionState = ObjectiveState.Victory;

	}
}
