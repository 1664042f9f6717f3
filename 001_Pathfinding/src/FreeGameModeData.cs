/// <summary>
/// Plain settings container for a free game mode: unit counts, per-event occurrence values,
/// predator and pest attraction entries, and nested wave, stage, victory and lose settings. Every
/// value is a settable property with no validation. The two activation components in this document
/// look for an instance in LevelLoader.Arguments, and one of them reads GameType. The two min/max
/// setters are the only members that do any work: they order their inputs so that, when set through
/// them, the min property is never above the max.
/// </summary>
public class FreeGameModeData
{
	public string GameType { get; set; }

	public bool CurableZombies { get; set; }

	public int GemsCount { get; set; }

	public int WorkersCount { get; set; }
	public int GuardiansCount { get; set; }
	public int ShamansCount { get; set; }

	public int OfficersCount { get; set; }
	public int CaptainsCount { get; set; }
	public int SuperiorsCount { get; set; }
	public int AstronautsCount { get; set; }
	
	public float ZombieEventOccurence { get; set; } 
	public float AcidRainEventOccurence { get; set; }
	public float TornadoEventOccurence { get; set; }
	public float RainEventOccurence { get; set; }
	public float EarthquakeEventOccurence { get; set; }
	public float EvilPlantsEventOccurence { get; set; }
	public float MeteorShowerEventOccurence { get; set; }

	                              
	public AnimalAttractionData[] PredatorsAttractionData { get; set; } 
	public AnimalAttractionData[] PestsAttractionData { get; set; }

	public WavesSettingsData WavesData { get; set; }
	public StageSettingsData StageSettings { get; set; }
	public VictoryConditionsSettingsData VictoryConditionsSettings { get; set; }
	public LoseConditionsSettingsData LoseConditionsSettings { get; set; }

	/// <summary>
	/// One entry per character type, pairing a smell range with an attraction intensity.
	/// </summary>
	public class AnimalAttractionData
	{
		public CharacterType CharacterType { get; set; }

		public float MinSmell { get; set; }
		public float MaxSmell { get; set; }
		public float AttractionIntensity { get; set; }

		/// <summary>
		/// Example: (3, 1) gives MinSmell 1 and MaxSmell 3. Equal inputs take the else branch and
		/// set both to the same value.
		/// </summary>
		public void SetMinAndMaxSmell(float smellPointA, float smellPointB)
		{
			if(smellPointA < smellPointB)
			{
				MinSmell = smellPointA;
				MaxSmell = smellPointB;
			}
			else
			{
				MinSmell = smellPointB;
				MaxSmell = smellPointA;
			}
		}
	}

	public class WavesSettingsData
	{
		public float Difficulty { get; set; }
		public int Count { get; set; }
		public float WaveDuration { get; set; }
		public float WarmupTime { get; set; }
		public float RestTime { get; set; }

		public CharacterType[] CharacterTypes { get; set; }
	}

	public class StageSettingsData
	{
		public int MiningCrystalsCount { get; set; }
		public float BioWeedDensity { get; set; }
		public float TreesDensity { get; set; }
		public float MinWindSpeed { get; set; }
		public float MaxWindSpeed { get; set; }

		/// <summary>
		/// Same ordering rule as the smell setter: (10, 4) yields MinWindSpeed 4 and MaxWindSpeed
		/// 10.
		/// </summary>
		public void SetMinAndMaxWindSpeed(float windSpeedPointA, float windSpeedPointB)
		{
			if(windSpeedPointA < windSpeedPointB)
			{
				MinWindSpeed = windSpeedPointA;
				MaxWindSpeed = windSpeedPointB;
			}
			else
			{
				MinWindSpeed = windSpeedPointB;
				MaxWindSpeed = windSpeedPointA;
			}
		}
	}

	/// <summary>
	/// Each goal value sits beside an Enabled flag with the same stem, and WavesFinishedEnabled has
	/// no value partner. Nothing here ties a flag to its value.
	/// </summary>
	public class VictoryConditionsSettingsData
	{
		public bool MimsesCountEnabled { get; set; }
		public int MimsesCount { get; set; }

		public bool TimeToEndEnabled { get; set; }
		public int TimeToEnd { get; set; }

		public bool GemsCountEnabled { get; set; }
		public int GemsCount { get; set; }

		public bool BiomassCountEnabled { get; set; }
		public int BiomassCount { get; set; }

		public bool WavesFinishedEnabled { get; set; }
	}

	/// <summary>
	/// As in the victory settings, thresholds pair with Enabled flags, while the death and overrun
	/// conditions are flags alone.
	/// </summary>
	public class LoseConditionsSettingsData
	{
		public bool MimsesCountEnabled { get; set; }
		public int MimsesCount { get; set; }

		public bool TimeToEndEnabled { get; set; }
		public int TimeToEnd { get; set; }
		
		public bool ShamanDeathEnabled { get; set; }

		public bool CaptainDeathEnabled { get; set; }
		public bool SuperiorDeathEnabled { get; set; }
		public bool OfficerDeathEnabled { get; set; }
		public bool AstronautDeathEnabled { get; set; }

		public bool IslandOverrunEnabled { get; set; }
	}
}
