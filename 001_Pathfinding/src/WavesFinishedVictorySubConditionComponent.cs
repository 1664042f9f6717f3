/*
 * Wins once the waves controller has dropped all its waves, showing dropped waves against the
 * total. The controller must be supplied through SetWavesOfCharactersController before OnStart,
 * which throws otherwise. Update polls the dropped count and reruns UpdateState only when it
 * changes.
 */
using System;
using UnityEngine;

public class WavesFinishedVictorySubConditionComponent : IVictorySubConditionComponent
{
	public string format = "Waves {0} from {1}.";
	public string formatKey = string.Empty;

	private WavesOfCharactersControllerComponent WavesOfCharactersController { get; set; }
	private int CurrentWavesDropped { get; set; }

	public void SetWavesOfCharactersController(WavesOfCharactersControllerComponent wavesOfCharactersController)
	{
		if (wavesOfCharactersController == null)
		{
			throw new ArgumentNullException("wavesOfCharactersController");
		}
		WavesOfCharactersController = wavesOfCharactersController;
	}

	protected sealed override void OnStart()
	{
		if (string.IsNullOrEmpty(formatKey) == false)
		{
			format = GameRoot.Instance.TextManager.GetText(formatKey);
		}

		base.OnStart();

		if (WavesOfCharactersController == null)
		{
			throw new GameException("WavesOfCharactersController was not set.");
		}

		CurrentWavesDropped = WavesOfCharactersController.WavesDropped;
		UpdateState();
	}
	
	private void Update()
	{
		if (CurrentWavesDropped != WavesOfCharactersController.WavesDropped)
		{
			CurrentWavesDropped = WavesOfCharactersController.WavesDropped;
			UpdateState();
		}
	}

	private void UpdateState()
	{
		// No signalOnce flag is consulted here: once resolved, the state is always frozen and the
		// text stops updating.
		if (VictoryConditionState != global::ObjectiveState.Unresolved)
		{
			return;
		}

		int wavesCount = WavesOfCharactersController.WavesCount;
		int wavesDropped = WavesOfCharactersController.WavesDropped;

		text.SetByPassReadOnly(string.Format(format, wavesDropped, wavesCount));

		// Example: 3 dropped of 5 shows Waves 3 from 5 and stays Unresolved; at 5 of 5 the
		// objective wins.
		if (wavesDropped >= wavesCount)
		{
			VictoryConditionState = ObjectiveState.Victory;
		}
		else
		{
			VictoryConditionState = ObjectiveState.Unresolved;
		}
	}
}
