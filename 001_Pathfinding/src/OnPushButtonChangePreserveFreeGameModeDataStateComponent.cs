/*
 * Keeps a snapshot of every value held by a FreeGameModeDataCreatorComponent and writes it back
 * when the group's pushed button changes away from any other button. Start checks its three
 * references, takes a first snapshot, then listens to the group's CurrentlyPushedButtonChanging
 * event. Each time that event names this component's button as the old one, the current values are
 * captured again. For any other old button, the last snapshot is written back. The snapshot is a
 * flat positional list, so PreserveSettings and RestoreSettings must touch the same fields in the
 * same order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OnPushButtonChangePreserveFreeGameModeDataStateComponent : MonoBehaviour
{
	/// <summary>
	/// Owner of all the value holders read by PreserveSettings and written by RestoreSettings; it
	/// must be assigned before Start runs, or Start throws.
	/// </summary>
	public FreeGameModeDataCreatorComponent freeGameModeDataCreator;
	/// <summary>
	/// The button whose departure triggers a new snapshot; it is compared by reference with the
	/// event's OldButton.
	/// </summary>
	public PushableButtonComponent pushableButton;
	/// <summary>
	/// Source of the CurrentlyPushedButtonChanging event that drives both capturing and restoring.
	/// </summary>
	public PushableButtonsGroupComponent pushableButtonsGroup;

	/// <summary>
	/// Values in capture order, one entry per value holder; an entry has meaning only through its
	/// position. PreserveSettings replaces the whole list each time, so only the latest snapshot is
	/// kept.
	/// </summary>
	private List<object> PreservedSettings { get; set; }

	/// <summary>
	/// Unity calls this once before the first frame update. The snapshot is taken before
	/// subscribing, so the handler can never run against a null list.
	/// </summary>
	private void Start()
	{
		#region Argument check

		// Each missing reference fails with its field name as the message, stopping Start before
		// anything is captured or subscribed.
		if (freeGameModeDataCreator == null)
		{
			throw new NullReferenceException("freeGameModeDataCreator");
		}
		if (pushableButton == null)
		{
			throw new NullReferenceException("pushableButton");
		}
		if (pushableButtonsGroup == null)
		{
			throw new NullReferenceException("pushableButtonsGroup");
		}

		#endregion

		PreserveSettings();
		// This class never detaches the handler, so it stays attached for the component's
		// lifetime.
		pushableButtonsGroup.CurrentlyPushedButtonChanging += PushableButtonsGroup_CurrentlyPushedButtonChanging;
	}

	/// <summary>
	/// Leaving this button captures the values as they stand; any other change, including one
	/// between two other buttons, restores the last capture. Example: with X as this button, X→Y
	/// preserves, Y→X restores, and Y→Z also restores.
	/// </summary>
	private void PushableButtonsGroup_CurrentlyPushedButtonChanging(object sender, PushableButtonsGroupComponent.CurrentlyPushedButtonChangingEventArgs e)
	{
		if (e.OldButton == pushableButton)
		{
			PreserveSettings();
		}
		else
		{
			RestoreSettings();
		}
	}

	private void RestoreSettings()
	{
		#region Argument check

		// This can only be hit before a first capture; once Start has run the list is set, because
		// the handler is attached after the first PreserveSettings.
		if (PreservedSettings == null)
		{
			throw new GameException("No preserved settings available!");
		}

		#endregion

		// Read cursor into the flat list; it advances once per value, mirroring the Add calls in
		// PreserveSettings. With 2 pests, 3 predators and 4 wave animals it ends at 47 + 3 × 5 + 4
		// = 66, the list's count. If an array has grown since the capture, the List indexer throws
		// ArgumentOutOfRangeException past the end. A changed length or order shifts every later
		// value onto the wrong holder.
		int index = 0;

		freeGameModeDataCreator.gameType.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.workersCount.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.guardiansCount.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.shamansCount.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.captainsCount.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.officersCount.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.superiorsCount.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.astronautsCount.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.gemsCount.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.curableZombies.SetValue(PreservedSettings[index++]);

		// Stage values follow the ten whole-game values, so this block reads indexes 10 to 14.
		freeGameModeDataCreator.stageSettings.bioWeedDensity.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.stageSettings.miningCrystalsCount.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.stageSettings.treesDensity.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.stageSettings.windSpeedPointA.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.stageSettings.windSpeedPointB.SetValue(PreservedSettings[index++]);

		#region Animal Attractions

		// Pests come before predators here and in PreserveSettings; the loop variable names do not
		// match the arrays, so go by the array being iterated. Each animal uses three consecutive
		// slots: intensity, smell point A, smell point B.
		foreach (FreeGameModeDataCreatorComponent.AnimalsAttractionData.AnimalAttractionData predatorAttraction in freeGameModeDataCreator.animalsAttractionData.pests)
		{
			predatorAttraction.attractionIntensity.SetValue(PreservedSettings[index++]);
			predatorAttraction.smellPointA.SetValue(PreservedSettings[index++]);
			predatorAttraction.smellPointB.SetValue(PreservedSettings[index++]);
		}

		foreach (FreeGameModeDataCreatorComponent.AnimalsAttractionData.AnimalAttractionData pestAttraction in freeGameModeDataCreator.animalsAttractionData.predators)
		{
			pestAttraction.attractionIntensity.SetValue(PreservedSettings[index++]);
			pestAttraction.smellPointA.SetValue(PreservedSettings[index++]);
			pestAttraction.smellPointB.SetValue(PreservedSettings[index++]);
		}

		#endregion

		#region Waves Settings

		// Wave values start right after the attraction block, at 15 + 3 × (pests + predators);
		// with 2 pests and 3 predators that is index 30.
		freeGameModeDataCreator.wavesSettings.wavesOnOff.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.wavesSettings.count.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.wavesSettings.difficulty.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.wavesSettings.restTime.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.wavesSettings.warmupTime.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.wavesSettings.waveDuration.SetValue(PreservedSettings[index++]);

		// One slot per wave animal, in array order; entries are matched by position only, not by
		// characterType.
		foreach (FreeGameModeDataCreatorComponent.WavesSettings.AnimalInWave animalInWave in freeGameModeDataCreator.wavesSettings.animalsInWaves)
		{
			animalInWave.occurence.SetValue(PreservedSettings[index++]);
		}

		#endregion

		#region Events

		// Events take seven slots, victory conditions nine and lose conditions ten. The last read
		// here lines up with the last Add in PreserveSettings.
		freeGameModeDataCreator.eventsData.acidRainEventOccurence.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.eventsData.earthquakeEventOccurence.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.eventsData.evilPlantsEventOccurence.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.eventsData.meteorShowerEventOccurence.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.eventsData.rainEventOccurence.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.eventsData.tornadoEventOccurence.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.eventsData.zombieEventOccurence.SetValue(PreservedSettings[index++]);

		#endregion

		#region Victory Conditions

		freeGameModeDataCreator.victoryConditionSettings.biomassCountEnabled.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.victoryConditionSettings.biomassCount.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.victoryConditionSettings.gemsCountEnabled.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.victoryConditionSettings.gemsCount.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.victoryConditionSettings.mimsesCountEnabled.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.victoryConditionSettings.mimsesCount.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.victoryConditionSettings.timeToEndEnabled.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.victoryConditionSettings.timeToEnd.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.victoryConditionSettings.wavesFinishedEnabled.SetValue(PreservedSettings[index++]);

		#endregion

		#region Lose Conditions

		freeGameModeDataCreator.loseConditionSettings.astronautDeathEnabled.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.loseConditionSettings.captainDeathEnabled.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.loseConditionSettings.islandOverrunEnabled.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.loseConditionSettings.mimsesCountEnabled.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.loseConditionSettings.mimsesCount.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.loseConditionSettings.officerDeathEnabled.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.loseConditionSettings.shamanDeathEnabled.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.loseConditionSettings.superiorDeathEnabled.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.loseConditionSettings.timeToEndEnabled.SetValue(PreservedSettings[index++]);
		freeGameModeDataCreator.loseConditionSettings.timeToEnd.SetValue(PreservedSettings[index++]);

		#endregion
	}

	/// <summary>
	/// Captures into a fresh list, so if a GetValue call throws partway, a partial list is left in
	/// place of the old one. The Add order below defines the layout that RestoreSettings reads. Any
	/// holder that is added, removed or reordered must change both methods identically.
	/// </summary>
	private void PreserveSettings()
	{
		PreservedSettings = new List<object>();

		// Indexes 0 to 9 hold the whole-game values.
		PreservedSettings.Add(freeGameModeDataCreator.gameType.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.workersCount.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.guardiansCount.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.shamansCount.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.captainsCount.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.officersCount.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.superiorsCount.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.astronautsCount.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.gemsCount.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.curableZombies.GetValue());

		PreservedSettings.Add(freeGameModeDataCreator.stageSettings.bioWeedDensity.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.stageSettings.miningCrystalsCount.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.stageSettings.treesDensity.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.stageSettings.windSpeedPointA.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.stageSettings.windSpeedPointB.GetValue());

		#region Animal Attractions

		// From index 15, three values per pest and then three per predator, in array order.
		foreach (FreeGameModeDataCreatorComponent.AnimalsAttractionData.AnimalAttractionData predatorAttraction in freeGameModeDataCreator.animalsAttractionData.pests)
		{
			PreservedSettings.Add(predatorAttraction.attractionIntensity.GetValue());
			PreservedSettings.Add(predatorAttraction.smellPointA.GetValue());
			PreservedSettings.Add(predatorAttraction.smellPointB.GetValue());
		}

		foreach (FreeGameModeDataCreatorComponent.AnimalsAttractionData.AnimalAttractionData pestAttraction in freeGameModeDataCreator.animalsAttractionData.predators)
		{
			PreservedSettings.Add(pestAttraction.attractionIntensity.GetValue());
			PreservedSettings.Add(pestAttraction.smellPointA.GetValue());
			PreservedSettings.Add(pestAttraction.smellPointB.GetValue());
		}

		#endregion

		#region Waves Settings

		PreservedSettings.Add(freeGameModeDataCreator.wavesSettings.wavesOnOff.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.wavesSettings.count.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.wavesSettings.difficulty.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.wavesSettings.restTime.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.wavesSettings.warmupTime.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.wavesSettings.waveDuration.GetValue());

		// The number of wave animals is not stored, so a restore depends on this array keeping the
		// same length.
		foreach (FreeGameModeDataCreatorComponent.WavesSettings.AnimalInWave animalInWave in freeGameModeDataCreator.wavesSettings.animalsInWaves)
		{
			PreservedSettings.Add(animalInWave.occurence.GetValue());
		}

		#endregion

		#region Events

		PreservedSettings.Add(freeGameModeDataCreator.eventsData.acidRainEventOccurence.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.eventsData.earthquakeEventOccurence.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.eventsData.evilPlantsEventOccurence.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.eventsData.meteorShowerEventOccurence.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.eventsData.rainEventOccurence.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.eventsData.tornadoEventOccurence.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.eventsData.zombieEventOccurence.GetValue());

		#endregion

		#region Victory Conditions

		// Victory takes nine values and lose ten, giving 47 fixed entries plus the per-animal
		// ones.
		PreservedSettings.Add(freeGameModeDataCreator.victoryConditionSettings.biomassCountEnabled.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.victoryConditionSettings.biomassCount.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.victoryConditionSettings.gemsCountEnabled.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.victoryConditionSettings.gemsCount.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.victoryConditionSettings.mimsesCountEnabled.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.victoryConditionSettings.mimsesCount.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.victoryConditionSettings.timeToEndEnabled.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.victoryConditionSettings.timeToEnd.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.victoryConditionSettings.wavesFinishedEnabled.GetValue());

		#endregion

		#region Lose Conditions

		PreservedSettings.Add(freeGameModeDataCreator.loseConditionSettings.astronautDeathEnabled.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.loseConditionSettings.captainDeathEnabled.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.loseConditionSettings.islandOverrunEnabled.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.loseConditionSettings.mimsesCountEnabled.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.loseConditionSettings.mimsesCount.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.loseConditionSettings.officerDeathEnabled.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.loseConditionSettings.shamanDeathEnabled.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.loseConditionSettings.superiorDeathEnabled.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.loseConditionSettings.timeToEndEnabled.GetValue());
		PreservedSettings.Add(freeGameModeDataCreator.loseConditionSettings.timeToEnd.GetValue());

		#endregion
	}
}
