/*
 * Collects the values of many ISimpleValueComponent controls and, when the start button is
 * clicked, packs them into a FreeGameModeData that is handed with the chosen level to LevelLoader
 * through a loading scene. Awake checks the top-level control references and subscribes to the
 * button. The click handler reads the level selection, stops if it is null, and otherwise builds
 * the data and starts the load. CreateFreeModeData reads each control through GetValue and unboxes
 * it to the type its target field needs, so every control must hold a boxed value of exactly that
 * type. The nested serializable classes only group inspector references.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class FreeGameModeDataCreatorComponent :MonoBehaviour
{
	/// <summary>
	/// Scene name passed as the first argument to LevelLoader; Awake throws GameException if it is
	/// null or empty.
	/// </summary>
	public string loadSceneLevel = "LoadingScene";
	public SimpleButtonComponent startGameButton;
	/// <summary>
	/// Must yield a boxed string, because CreateFreeModeData casts its value to string.
	/// </summary>
	public ISimpleValueComponent gameType;
	public ISimpleValueComponent levelSelection;
	public ISimpleValueComponent workersCount;
	public ISimpleValueComponent guardiansCount;
	public ISimpleValueComponent shamansCount;
	public ISimpleValueComponent captainsCount;
	public ISimpleValueComponent officersCount;
	public ISimpleValueComponent superiorsCount;
	public ISimpleValueComponent astronautsCount;
	/// <summary>
	/// Must yield a boxed bool; the count controls above it must yield boxed ints.
	/// </summary>
	public ISimpleValueComponent curableZombies;
	public ISimpleValueComponent gemsCount;
	public StageSettings stageSettings;
	public AnimalsAttractionData animalsAttractionData;
	public WavesSettings wavesSettings;
	public VictoryConditionsSettings victoryConditionSettings;
	public LoseConditionsSettings loseConditionSettings;
	public EventsData eventsData;
	
	/// <summary>
	/// Each occurrence control must yield a boxed float. Awake does not check these references, so
	/// a missing one throws a NullReferenceException only when start is clicked.
	/// </summary>
	[Serializable]
	public class EventsData
	{
		public ISimpleValueComponent zombieEventOccurence;
		public ISimpleValueComponent tornadoEventOccurence;
		public ISimpleValueComponent rainEventOccurence;
		public ISimpleValueComponent meteorShowerEventOccurence;
		public ISimpleValueComponent evilPlantsEventOccurence;
		public ISimpleValueComponent earthquakeEventOccurence;
		public ISimpleValueComponent acidRainEventOccurence;
	}

	[Serializable]
	public class AnimalsAttractionData
	{
		/// <summary>
		/// smellPointA and smellPointB are passed to SetMinAndMaxSmell in that order.
		/// attractionIntensity decides whether the entry is used: the value must be above zero.
		/// </summary>
		[Serializable]
		public class AnimalAttractionData
		{
			public CharacterType characterType;
			public ISimpleValueComponent smellPointA;
			public ISimpleValueComponent smellPointB;
			public ISimpleValueComponent attractionIntensity;
		}

		public AnimalAttractionData[] predators;
		public AnimalAttractionData[] pests;
	}

	[Serializable]
	public class StageSettings
	{
		public ISimpleValueComponent miningCrystalsCount;
		public ISimpleValueComponent bioWeedDensity;
		public ISimpleValueComponent treesDensity;
		public ISimpleValueComponent windSpeedPointA;
		public ISimpleValueComponent windSpeedPointB;
	}

	[Serializable]
	public class WavesSettings
	{
		/// <summary>
		/// occurence is cast to bool, not float, so its control must yield a boolean.
		/// </summary>
		[Serializable]
		public class AnimalInWave
		{
			public CharacterType characterType;
			public ISimpleValueComponent occurence;
		}

		/// <summary>
		/// Only when wavesOnOff yields true are the other wave controls read and WavesData
		/// assigned.
		/// </summary>
		public ISimpleValueComponent wavesOnOff;
		public ISimpleValueComponent count;
		public ISimpleValueComponent difficulty;
		public ISimpleValueComponent waveDuration;
		public ISimpleValueComponent warmupTime;
		public ISimpleValueComponent restTime;
		public AnimalInWave[] animalsInWaves;
	}

	/// <summary>
	/// Each count is paired with an Enabled flag, and CreateFreeModeData copies both whatever the
	/// flag says.
	/// </summary>
	[Serializable]
	public class VictoryConditionsSettings
	{
		public ISimpleValueComponent mimsesCountEnabled;
		public ISimpleValueComponent mimsesCount;
		public ISimpleValueComponent timeToEndEnabled;
		public ISimpleValueComponent timeToEnd;
		public ISimpleValueComponent gemsCountEnabled;
		public ISimpleValueComponent gemsCount;
		public ISimpleValueComponent biomassCountEnabled;
		public ISimpleValueComponent biomassCount;
		public ISimpleValueComponent wavesFinishedEnabled;

		
	}

	[Serializable]
	public class LoseConditionsSettings
	{
		public ISimpleValueComponent mimsesCountEnabled;
		public ISimpleValueComponent mimsesCount;
		public ISimpleValueComponent timeToEndEnabled;
		public ISimpleValueComponent timeToEnd;
		public ISimpleValueComponent shamanDeathEnabled;
		public ISimpleValueComponent captainDeathEnabled;
		public ISimpleValueComponent superiorDeathEnabled;
		public ISimpleValueComponent officerDeathEnabled;
		public ISimpleValueComponent astronautDeathEnabled;
		public ISimpleValueComponent islandOverrunEnabled;
	}
	

	/// <summary>
	/// Throws on the first missing reference. Because the button is subscribed only after every
	/// check passes, a failed check leaves start unwired. The nested settings groups are not
	/// checked here.
	/// </summary>
	void Awake()
	{
		if (string.IsNullOrEmpty(this.loadSceneLevel))
			throw new GameException("IsNullOrEmpty loadSceneLevel");
		if (this.startGameButton == null)
			throw new NullReferenceException("startGameButton");
		if (this.levelSelection == null)
			throw new NullReferenceException("levelSelection");
		if (this.gameType == null)
			throw new NullReferenceException("gameType");
		if (this.workersCount == null)
			throw new NullReferenceException("workersCount");
		if (this.guardiansCount == null)
			throw new NullReferenceException("guardiansCount");
		if (this.shamansCount == null)
			throw new NullReferenceException("shamansCount");
		if (this.captainsCount == null)
			throw new NullReferenceException("captainsCount");
		if (this.officersCount == null)
			throw new NullReferenceException("officersCount");
		if (this.superiorsCount == null)
			throw new NullReferenceException("superiorsCount");
		if (this.astronautsCount == null)
			throw new NullReferenceException("astronautsCount");
		if (this.curableZombies == null)
			throw new NullReferenceException("curableZombies");
		if (this.gemsCount == null)
			throw new NullReferenceException("gemsCount");
				
		this.startGameButton.Clicked += StartGameButton_Clicked;
	}

	private void StartGameButton_Clicked(object sender, EventArgs e)
	{
		// ItemSelectionComponent returns null for a disabled item or an empty list, so returning
		// here means a locked level cannot be started.
		object levelToLoadObj = this.levelSelection.GetValue( );

		if (levelToLoadObj == null)
			return;

		// A selection control that yields anything other than a string throws InvalidCastException
		// here.
		string levelToLoad = ( string ) levelToLoadObj;		

		this.LoadLevelWithLoader( levelToLoad );
	}

	void LoadLevelWithLoader( string levelToLoad )
	{		
		// The data is built at click time, so it reflects the controls' values at that moment, not
		// their values at Awake.
		FreeGameModeData freeGameData = this.CreateFreeModeData( );
		LevelLoader.LoadLevelWithLoader( this.loadSceneLevel, levelToLoad, new object[] { freeGameData } );
	}
			
	FreeGameModeData CreateFreeModeData( )
	{
		// Every cast below unboxes, and unboxing needs the exact type: a control returning a boxed
		// int 5 for a float field throws InvalidCastException rather than giving 5.0f.
		FreeGameModeData freeGameData = new FreeGameModeData( );
		
		//General settings
		freeGameData.GameType							= ( string ) this.gameType.GetValue( );
		freeGameData.GemsCount							= ( int ) this.gemsCount.GetValue( );
		freeGameData.WorkersCount						= ( int ) this.workersCount.GetValue( );
		freeGameData.GuardiansCount						= ( int ) this.guardiansCount.GetValue( );
		freeGameData.AstronautsCount					= ( int ) this.astronautsCount.GetValue( );
		freeGameData.CaptainsCount						= ( int ) this.captainsCount.GetValue( );
		freeGameData.ShamansCount						= ( int ) this.shamansCount.GetValue( );
		freeGameData.OfficersCount						= ( int ) this.officersCount.GetValue( );
		freeGameData.SuperiorsCount						= ( int ) this.superiorsCount.GetValue( );
		freeGameData.CurableZombies						= ( bool ) this.curableZombies.GetValue( );

		//Event
		freeGameData.AcidRainEventOccurence				= ( float ) this.eventsData.acidRainEventOccurence.GetValue( );
		freeGameData.EvilPlantsEventOccurence			= ( float ) this.eventsData.evilPlantsEventOccurence.GetValue( );
		freeGameData.MeteorShowerEventOccurence			= ( float ) this.eventsData.meteorShowerEventOccurence.GetValue( );
		freeGameData.TornadoEventOccurence				= ( float ) this.eventsData.tornadoEventOccurence.GetValue( );
		freeGameData.ZombieEventOccurence				= ( float ) this.eventsData.zombieEventOccurence.GetValue( );
		freeGameData.EarthquakeEventOccurence			= ( float ) this.eventsData.earthquakeEventOccurence.GetValue( );
		freeGameData.RainEventOccurence					= ( float ) this.eventsData.rainEventOccurence.GetValue( );
	
		//Stage data settings
		freeGameData.StageSettings						= new FreeGameModeData.StageSettingsData( );
		freeGameData.StageSettings.BioWeedDensity		= ( float ) this.stageSettings.bioWeedDensity.GetValue( );
		freeGameData.StageSettings.TreesDensity			= ( float ) this.stageSettings.treesDensity.GetValue( );
		freeGameData.StageSettings.MiningCrystalsCount	= ( int ) this.stageSettings.miningCrystalsCount.GetValue( );

		//wind settings
		float minWind									= ( float ) this.stageSettings.windSpeedPointA.GetValue( );
		float maxWind									= ( float ) this.stageSettings.windSpeedPointB.GetValue( );
		freeGameData.StageSettings.SetMinAndMaxWindSpeed( minWind, maxWind );

		//Animals settings
		freeGameData.PredatorsAttractionData			= this.animalsAttractionData.predators.ConvertLoosy( 
			x => ( float ) x.attractionIntensity.GetValue( ) > 0.0f, 
			item =>			
				{
					FreeGameModeData.AnimalAttractionData result					= new FreeGameModeData.AnimalAttractionData( );
					result.CharacterType											= item.characterType;
					result.AttractionIntensity										= ( float ) item.attractionIntensity.GetValue( );
					result.SetMinAndMaxSmell( ( float ) item.smellPointA.GetValue( ), ( float ) item.smellPointB.GetValue( ) );				
					return result;
				}
		);
		
		// Same shape as the predators conversion; smell points A and B go to SetMinAndMaxSmell as
		// min and max.
		freeGameData.PestsAttractionData				= this.animalsAttractionData.pests.ConvertLoosy( 
			x => ( float ) x.attractionIntensity.GetValue( ) > 0.0f, 
			item => 
				{
					FreeGameModeData.AnimalAttractionData result					= new FreeGameModeData.AnimalAttractionData( );
					result.CharacterType											= item.characterType;
					result.AttractionIntensity										= ( float ) item.attractionIntensity.GetValue( );
					
					float minSmell													= ( float ) item.smellPointA.GetValue( );
					float maxSmell													= ( float ) item.smellPointB.GetValue( );
					result.SetMinAndMaxSmell( minSmell, maxSmell );				
					return result;
				}
		);
		
		//waves settings
		if ( ( bool ) this.wavesSettings.wavesOnOff.GetValue( ) )
		{
			freeGameData.WavesData = new FreeGameModeData.WavesSettingsData( );
			freeGameData.WavesData.Count				= ( int ) this.wavesSettings.count.GetValue( );	
			// The predicate unboxes each wave entry's occurence as bool, and the converter keeps
			// only its characterType.
			freeGameData.WavesData.CharacterTypes		= this.wavesSettings.animalsInWaves.ConvertLoosy( x => (bool) x.occurence.GetValue( ), x => x.characterType );
			freeGameData.WavesData.Difficulty			= ( float ) this.wavesSettings.difficulty.GetValue( );	
			freeGameData.WavesData.RestTime				= ( int ) this.wavesSettings.restTime.GetValue( );	
			freeGameData.WavesData.WarmupTime			= ( int ) this.wavesSettings.warmupTime.GetValue( );	
			freeGameData.WavesData.WaveDuration			= ( int ) this.wavesSettings.waveDuration.GetValue( );			
		}
		
		//victory conditions
		freeGameData.VictoryConditionsSettings											= new FreeGameModeData.VictoryConditionsSettingsData( );
		freeGameData.VictoryConditionsSettings.BiomassCount								= ( int ) this.victoryConditionSettings.biomassCount.GetValue( );
		freeGameData.VictoryConditionsSettings.BiomassCountEnabled						= ( bool ) this.victoryConditionSettings.biomassCountEnabled.GetValue( );
		freeGameData.VictoryConditionsSettings.GemsCount								= ( int ) this.victoryConditionSettings.gemsCount.GetValue( );
		freeGameData.VictoryConditionsSettings.GemsCountEnabled							= ( bool ) this.victoryConditionSettings.gemsCountEnabled.GetValue( );	
		freeGameData.VictoryConditionsSettings.MimsesCount								= ( int ) this.victoryConditionSettings.mimsesCount.GetValue( );
		freeGameData.VictoryConditionsSettings.MimsesCountEnabled						= ( bool ) this.victoryConditionSettings.mimsesCountEnabled.GetValue( );	
		freeGameData.VictoryConditionsSettings.TimeToEnd								= ( int ) this.victoryConditionSettings.timeToEnd.GetValue( );
		freeGameData.VictoryConditionsSettings.TimeToEndEnabled							= ( bool ) this.victoryConditionSettings.timeToEndEnabled.GetValue( );	
		freeGameData.VictoryConditionsSettings.WavesFinishedEnabled						= ( bool ) this.victoryConditionSettings.wavesFinishedEnabled.GetValue( );	
		
		//lose conditions
		freeGameData.LoseConditionsSettings												= new FreeGameModeData.LoseConditionsSettingsData( );
		freeGameData.LoseConditionsSettings.AstronautDeathEnabled						= ( bool ) this.loseConditionSettings.astronautDeathEnabled.GetValue( );
		freeGameData.LoseConditionsSettings.CaptainDeathEnabled							= ( bool ) this.loseConditionSettings.captainDeathEnabled.GetValue( );
		freeGameData.LoseConditionsSettings.OfficerDeathEnabled							= ( bool ) this.loseConditionSettings.officerDeathEnabled.GetValue( );
		freeGameData.LoseConditionsSettings.ShamanDeathEnabled							= ( bool ) this.loseConditionSettings.shamanDeathEnabled.GetValue( );
		freeGameData.LoseConditionsSettings.SuperiorDeathEnabled						= ( bool ) this.loseConditionSettings.superiorDeathEnabled.GetValue( );
		freeGameData.LoseConditionsSettings.MimsesCount									= ( int ) this.loseConditionSettings.mimsesCount.GetValue( );
		freeGameData.LoseConditionsSettings.IslandOverrunEnabled						= ( bool ) this.loseConditionSettings.islandOverrunEnabled.GetValue( );
		freeGameData.LoseConditionsSettings.MimsesCountEnabled							= ( bool ) this.loseConditionSettings.mimsesCountEnabled.GetValue( );
		freeGameData.LoseConditionsSettings.TimeToEndEnabled							= ( bool ) this.loseConditionSettings.timeToEndEnabled.GetValue( );	
		freeGameData.LoseConditionsSettings.TimeToEnd									= ( int ) this.loseConditionSettings.timeToEnd.GetValue( );	
		
		return freeGameData;
	}
	
	/// <summary>
	/// Validates its arguments and then builds the same entry as the attraction lambdas in
	/// CreateFreeModeData, appending it to the caller's list. It returns whether anything was
	/// added.
	/// </summary>
	bool AddAnimalAttractionDataToListWhenAvailable( List<FreeGameModeData.AnimalAttractionData> list, AnimalsAttractionData.AnimalAttractionData animalAttractionData )
	{
		if ( list == null )
			throw new ArgumentNullException( "list" );
				
		if ( animalAttractionData == null )
			throw new ArgumentNullException( "animalAttractionData" );
		
		if ( animalAttractionData.attractionIntensity == null )
			throw new ArgumentNullException( "animalAttractionData.attractionIntensity" );
		
		if ( animalAttractionData.smellPointA == null )
			throw new ArgumentNullException( "animalAttractionData.smellPointA" );
		
		if ( animalAttractionData.smellPointB == null )
			throw new ArgumentNullException( "animalAttractionData.smellPointB" );
		
		// For example, intensity 0 returns false and leaves the list unchanged, while 0.5 adds one
		// entry and returns true.
		if ( ( float ) animalAttractionData.attractionIntensity.GetValue( ) <= 0.0f )
			return false;

		FreeGameModeData.AnimalAttractionData data							= new FreeGameModeData.AnimalAttractionData( );
		data.CharacterType													= animalAttractionData.characterType;
		data.AttractionIntensity											= ( float ) animalAttractionData.attractionIntensity.GetValue( );
		float minSmell														= ( float ) animalAttractionData.smellPointA.GetValue( );
		float maxSmell														= ( float ) animalAttractionData.smellPointB.GetValue( );
		data.SetMinAndMaxSmell( minSmell, maxSmell );

		list.Add( data );	

		return true;
	}
}
