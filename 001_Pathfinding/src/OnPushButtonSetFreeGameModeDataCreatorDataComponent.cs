/*
 * Holds a preset of free-game-mode values edited on the component and copies it into a
 * FreeGameModeDataCreatorComponent whenever a given button becomes pushed. Start checks both
 * references and subscribes to the button's IsButtonPushed change event; the handler acts only on
 * a change to true. ApplySettings copies each scalar field to the holder of the same name. The
 * three per-animal arrays are matched by characterType instead of by position. Creator entries
 * that the preset does not name keep their current values.
 */
using System;
using UnityEngine;

public class OnPushButtonSetFreeGameModeDataCreatorDataComponent : MonoBehaviour
{
	/// <summary>
	/// Target whose value holders are overwritten by ApplySettings; it is required and checked in
	/// Start.
	/// </summary>
	public FreeGameModeDataCreatorComponent freeGameModeDataCreator;
	/// <summary>
	/// Pushing this button applies the preset; releasing it changes nothing.
	/// </summary>
	public PushableButtonComponent pushableButton;

	#region Whole game settings

	/// <summary>
	/// Passed to the creator's gameType holder as-is; nothing here checks it.
	/// </summary>
	public string gameType;
	public int workersCount;
	public int guardiansCount;
	public int shamansCount;
	public int captainsCount;
	public int officersCount;
	public int superiorsCount;
	public int astronautsCount;
	public int gemsCount;
	public bool curableZombies;

	#endregion

	#region Stage settings

	/// <summary>
	/// The Serializable nested classes below let Unity store and edit these groups on the
	/// component.
	/// </summary>
	public StageSettings stageSettings;

	[Serializable]
	public class StageSettings
	{
		public int miningCrystalsCount;
		public float bioWeedDensity;
		public float treesDensity;
		public float windSpeedPointA;
		public float windSpeedPointB;
	}

	#endregion

	#region Animal Attractions

	public AnimalsAttractionData animalsAttractionData;

	[Serializable]
	public class AnimalsAttractionData
	{
		#region Animal Attraction data

		/// <summary>
		/// Preset entry for one animal type. characterType is the lookup key into the creator's
		/// array of the same kind, and the three floats are the values copied.
		/// </summary>
		[Serializable]
		public class AnimalAttractionData
		{
			public CharacterType characterType;
			public float smellPointA;
			public float smellPointB;
			public float attractionIntensity;
		}
		#endregion

		/// <summary>
		/// Matched against the creator's predators array by characterType; an empty array changes
		/// nothing.
		/// </summary>
		public AnimalAttractionData[] predators;
		/// <summary>
		/// Matched against the creator's pests on its own, so the same characterType can carry
		/// different values as a predator and as a pest.
		/// </summary>
		public AnimalAttractionData[] pests;
	}

	#endregion

	#region Waves Settings

	public WavesSettings wavesSettings;

	[Serializable]
	public class WavesSettings
	{
		#region AnimalInWave

		/// <summary>
		/// characterType is the lookup key; only occurence is copied.
		/// </summary>
		[Serializable]
		public class AnimalInWave
		{
			public CharacterType characterType;
			public bool occurence;
		}

		#endregion

		public bool wavesOnOff;
		public int count;
		public float difficulty;
		public int waveDuration;
		public int warmupTime;
		public int restTime;

		public AnimalInWave[] animalsInWaves;
	}

	#endregion

	#region Events Data

	public EventsData eventsData;

	[Serializable]
	public class EventsData
	{
		public float zombieEventOccurence;
		public float tornadoEventOccurence;
		public float rainEventOccurence;
		public float meteorShowerEventOccurence;
		public float evilPlantsEventOccurence;
		public float earthquakeEventOccurence;
		public float acidRainEventOccurence;
	}

	#endregion

	#region Victory conditions settings

	public VictoryConditionsSettings victoryConditionSettings;

	[Serializable]
	public class VictoryConditionsSettings
	{
		public bool mimsesCountEnabled;
		public int mimsesCount;
		public bool timeToEndEnabled;
		public int timeToEnd;
		public bool gemsCountEnabled;
		public int gemsCount;
		public bool biomassCountEnabled;
		public int biomassCount;
		public bool wavesFinishedEnabled;
	}

	#endregion

	#region Lose conditions settings

	public LoseConditionsSettings loseConditionSettings;

	[Serializable]
	public class LoseConditionsSettings
	{
		public bool mimsesCountEnabled;
		public int mimsesCount;

		public bool timeToEndEnabled;
		public int timeToEnd;

		public bool shamanDeathEnabled;
		public bool captainDeathEnabled;
		public bool superiorDeathEnabled;
		public bool officerDeathEnabled;
		public bool astronautDeathEnabled;
		public bool islandOverrunEnabled;
	}

	#endregion

	/// <summary>
	/// Unity calls this once before the first frame update. A missing reference throws with the
	/// field name and leaves the handler unattached, so the preset is never applied.
	/// </summary>
	private void Start()
	{
		#region Argument check

		if (freeGameModeDataCreator == null)
		{
			throw new NullReferenceException("freeGameModeDataCreator");
		}
		if (pushableButton == null)
		{
			throw new NullReferenceException("pushableButton");
		}

		#endregion

		pushableButton.IsButtonPushed.ValueChanged += IsButtonPushedChanged_ValueChanged;
	}

	/// <summary>
	/// A change to true applies the preset; a change to false returns without touching the creator.
	/// </summary>
	private void IsButtonPushedChanged_ValueChanged(object sender, ValueChangedEventArgs<bool> e)
	{
		if (e.Value)
		{
			ApplySettings();
		}
	}

	/// <summary>
	/// Writes values only; this class keeps no copy of what it overwrote.
	/// </summary>
	private void ApplySettings()
	{
		#region Whole game settings

		freeGameModeDataCreator.gameType.SetValue(gameType);
		freeGameModeDataCreator.workersCount.SetValue(workersCount);
		freeGameModeDataCreator.guardiansCount.SetValue(guardiansCount);
		freeGameModeDataCreator.shamansCount.SetValue(shamansCount);
		freeGameModeDataCreator.captainsCount.SetValue(captainsCount);
		freeGameModeDataCreator.officersCount.SetValue(officersCount);
		freeGameModeDataCreator.superiorsCount.SetValue(superiorsCount);
		freeGameModeDataCreator.astronautsCount.SetValue(astronautsCount);
		freeGameModeDataCreator.gemsCount.SetValue(gemsCount);
		freeGameModeDataCreator.curableZombies.SetValue(curableZombies);

		#endregion

		#region Stage settings

		freeGameModeDataCreator.stageSettings.bioWeedDensity.SetValue(stageSettings.bioWeedDensity);
		freeGameModeDataCreator.stageSettings.miningCrystalsCount.SetValue(stageSettings.miningCrystalsCount);
		freeGameModeDataCreator.stageSettings.treesDensity.SetValue(stageSettings.treesDensity);
		freeGameModeDataCreator.stageSettings.windSpeedPointA.SetValue(stageSettings.windSpeedPointA);
		freeGameModeDataCreator.stageSettings.windSpeedPointB.SetValue(stageSettings.windSpeedPointB);

		#endregion

		#region Animal Attractions

		foreach (AnimalsAttractionData.AnimalAttractionData animalAttractionData in animalsAttractionData.predators)
		{
			// FindIndex returns the first creator entry with the same characterType, or -1 if
			// none. Example: preset types [A, B] against creator types [B, C, A] write A's values
			// to index 2 and B's to index 0, leaving C as it was.
			int index = Array.FindIndex(freeGameModeDataCreator.animalsAttractionData.predators,
				 x => x.characterType == animalAttractionData.characterType);
			// A preset type missing from the creator is skipped without error. If the preset lists
			// a type twice, both find the same index and the later entry's values win.
			if (index >= 0)
			{
				freeGameModeDataCreator.animalsAttractionData.predators[index].attractionIntensity.SetValue(animalAttractionData.attractionIntensity);
				freeGameModeDataCreator.animalsAttractionData.predators[index].smellPointA.SetValue(animalAttractionData.smellPointA);
				freeGameModeDataCreator.animalsAttractionData.predators[index].smellPointB.SetValue(animalAttractionData.smellPointB);
			}
		}

		foreach (AnimalsAttractionData.AnimalAttractionData animalAttractionData in animalsAttractionData.pests)
		{
			// Same first-match lookup as for predators, but against the creator's pests array.
			int index = Array.FindIndex(freeGameModeDataCreator.animalsAttractionData.pests,
				 x => x.characterType == animalAttractionData.characterType);
			if (index >= 0)
			{
				freeGameModeDataCreator.animalsAttractionData.pests[index].attractionIntensity.SetValue(animalAttractionData.attractionIntensity);
				freeGameModeDataCreator.animalsAttractionData.pests[index].smellPointA.SetValue(animalAttractionData.smellPointA);
				freeGameModeDataCreator.animalsAttractionData.pests[index].smellPointB.SetValue(animalAttractionData.smellPointB);
			}
		}
		#endregion

		#region Waves Settings

		freeGameModeDataCreator.wavesSettings.wavesOnOff.SetValue(wavesSettings.wavesOnOff);
		freeGameModeDataCreator.wavesSettings.count.SetValue(wavesSettings.count);
		freeGameModeDataCreator.wavesSettings.difficulty.SetValue(wavesSettings.difficulty);
		freeGameModeDataCreator.wavesSettings.restTime.SetValue(wavesSettings.restTime);
		freeGameModeDataCreator.wavesSettings.warmupTime.SetValue(wavesSettings.warmupTime);
		freeGameModeDataCreator.wavesSettings.waveDuration.SetValue(wavesSettings.waveDuration);

		foreach (WavesSettings.AnimalInWave animalInWave in wavesSettings.animalsInWaves)
		{
			// Wave animals use the same first-match lookup; only the occurence flag is written.
			int index = Array.FindIndex(freeGameModeDataCreator.wavesSettings.animalsInWaves,
				 x => x.characterType == animalInWave.characterType);
			if (index >= 0)
			{
				freeGameModeDataCreator.wavesSettings.animalsInWaves[index].occurence.SetValue(animalInWave.occurence);
			}
		}
		#endregion

		#region Events Data

		// From here on, every holder is written unconditionally, whatever the other preset values
		// are.
		freeGameModeDataCreator.eventsData.acidRainEventOccurence.SetValue(eventsData.acidRainEventOccurence);
		freeGameModeDataCreator.eventsData.earthquakeEventOccurence.SetValue(eventsData.earthquakeEventOccurence);
		freeGameModeDataCreator.eventsData.evilPlantsEventOccurence.SetValue(eventsData.evilPlantsEventOccurence);
		freeGameModeDataCreator.eventsData.meteorShowerEventOccurence.SetValue(eventsData.meteorShowerEventOccurence);
		freeGameModeDataCreator.eventsData.rainEventOccurence.SetValue(eventsData.rainEventOccurence);
		freeGameModeDataCreator.eventsData.tornadoEventOccurence.SetValue(eventsData.tornadoEventOccurence);
		freeGameModeDataCreator.eventsData.zombieEventOccurence.SetValue(eventsData.zombieEventOccurence);

		#endregion

		#region Victory conditions settings

		// Each count is written even when its enabled flag is false, so the preset overwrites
		// both.
		freeGameModeDataCreator.victoryConditionSettings.biomassCountEnabled.SetValue(victoryConditionSettings.biomassCountEnabled);
		freeGameModeDataCreator.victoryConditionSettings.biomassCount.SetValue(victoryConditionSettings.biomassCount);
		freeGameModeDataCreator.victoryConditionSettings.gemsCountEnabled.SetValue(victoryConditionSettings.gemsCountEnabled);
		freeGameModeDataCreator.victoryConditionSettings.gemsCount.SetValue(victoryConditionSettings.gemsCount);
		freeGameModeDataCreator.victoryConditionSettings.mimsesCountEnabled.SetValue(victoryConditionSettings.mimsesCountEnabled);
		freeGameModeDataCreator.victoryConditionSettings.mimsesCount.SetValue(victoryConditionSettings.mimsesCount);
		freeGameModeDataCreator.victoryConditionSettings.timeToEndEnabled.SetValue(victoryConditionSettings.timeToEndEnabled);
		freeGameModeDataCreator.victoryConditionSettings.timeToEnd.SetValue(victoryConditionSettings.timeToEnd);
		freeGameModeDataCreator.victoryConditionSettings.wavesFinishedEnabled.SetValue(victoryConditionSettings.wavesFinishedEnabled);

		#endregion

		#region Lose conditions settings

		// Lose conditions follow the same pattern: enabled flags and their values are written
		// independently.
		freeGameModeDataCreator.loseConditionSettings.astronautDeathEnabled.SetValue(loseConditionSettings.astronautDeathEnabled);
		freeGameModeDataCreator.loseConditionSettings.captainDeathEnabled.SetValue(loseConditionSettings.captainDeathEnabled);
		freeGameModeDataCreator.loseConditionSettings.islandOverrunEnabled.SetValue(loseConditionSettings.islandOverrunEnabled);
		freeGameModeDataCreator.loseConditionSettings.mimsesCountEnabled.SetValue(loseConditionSettings.mimsesCountEnabled);
		freeGameModeDataCreator.loseConditionSettings.mimsesCount.SetValue(loseConditionSettings.mimsesCount);
		freeGameModeDataCreator.loseConditionSettings.officerDeathEnabled.SetValue(loseConditionSettings.officerDeathEnabled);
		freeGameModeDataCreator.loseConditionSettings.shamanDeathEnabled.SetValue(loseConditionSettings.shamanDeathEnabled);
		freeGameModeDataCreator.loseConditionSettings.superiorDeathEnabled.SetValue(loseConditionSettings.superiorDeathEnabled);
		freeGameModeDataCreator.loseConditionSettings.timeToEndEnabled.SetValue(loseConditionSettings.timeToEndEnabled);
		freeGameModeDataCreator.loseConditionSettings.timeToEnd.SetValue(loseConditionSettings.timeToEnd);

		#endregion
	}
}
