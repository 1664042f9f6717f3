/*
 * Fails the objective when the number of prey characters reaches a cap derived from the terrain
 * size. OnStart counts the valid terrain grid cells and multiplies that count by maxEnemiesDensity
 * to set the cap. The state is then recomputed on every character creation or destruction message.
 * It flips freely between Victory and Failed, since no signalOnce guard exists.
 */
using System.Linq;
using UnityEngine;

public class IslandOverrunVictorySubConditionComponent : IVictorySubConditionComponent
{
	public float maxEnemiesDensity = 0.1f;

	public string format = "Island overrun {0} from {1} enemies";
	public string formatKey = string.Empty;

	private int MaxEnemiesCount { get; set; }
	private int CurrentEnemiesCount { get; set; }

	protected sealed override void OnStart()
	{
		if (string.IsNullOrEmpty(formatKey) == false)
		{
			format = GameRoot.Instance.TextManager.GetText(formatKey);
		}

		base.OnStart();

		int xCellsCount = GameRoot.Instance.TerrainGrid.gridData.xRes;
		int zCellsCount = GameRoot.Instance.TerrainGrid.gridData.zRes;

		int validCellsCount = 0;

		// Every cell of the grid's x by z resolution is tested, so the cost grows with the grid
		// area.
		for (int i = 0; i < xCellsCount; i++)
		{
			Cell cell;
			cell.x = i;
			for (int j = 0; j < zCellsCount; j++)
			{
				cell.z = j;
				if (GameRoot.Instance.TerrainGrid.IsCellValid(cell))
				{
					validCellsCount++;
				}
			}
		}
		// The cast truncates: 1234 valid cells at density 0.1 give a cap of 123. A cap of zero
		// makes the state Failed at once, since any count is at least zero.
		MaxEnemiesCount = (int)(validCellsCount * maxEnemiesDensity);

		Messenger.AddListener<CreationMessage<ICharacter>>(MessangerMessage.CharacterCreated, Messenger_CharacterCreated);
		Messenger.AddListener<DestroyedMessage<ICharacter>>(MessangerMessage.CharacterDestroyed, Messenger_CharacterDestroyed);

		UpdateState();
	}

	private void Messenger_CharacterCreated(CreationMessage<ICharacter> message)
	{
		UpdateState();
	}

	private void Messenger_CharacterDestroyed(DestroyedMessage<ICharacter> message)
	{
		UpdateState();
	}

	private void UpdateState()
	{
		var relationManager = GameRoot.Instance.CharactersRelationsManager;
		// Counts every character whose relation to the player is Prey, regardless of its position.
		CurrentEnemiesCount =
			GameRoot.Instance.ObjectsManager.CharactersManager
				.GetCharacters(x => relationManager.GetPlayerRelation(x) == CharactersRelation.Prey).Count;

		text.SetByPassReadOnly(string.Format(format, CurrentEnemiesCount, MaxEnemiesCount));

		// Reaching the cap exactly already counts as failure.
		if (CurrentEnemiesCount >= MaxEnemiesCount)
		{
			VictoryConditionState = ObjectiveState.Failed;
		}
		else
		{
			VictoryConditionState = ObjectiveState.Victory;
		}
	}
}
