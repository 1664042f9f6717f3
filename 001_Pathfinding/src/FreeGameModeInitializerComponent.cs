/*
 * Sets up a free-play level from the FreeGameModeData found in LevelLoader.Arguments. Start
 * launches a coroutine that reads those arguments and hands control to a placement state for the
 * first structure. Once the player places it, StructurePlaced runs the rest of the setup in order:
 * it grants gems, seeds crystals, bio-weed and trees, and fast-forwards plant growth through a
 * task. It then sets the wind range, spawns the starting characters, creates smell-based animal
 * drops and timed world events, starts the waves and builds the victory and lose sub-conditions.
 * FreeModeGameData is the shared state, and it is only valid after the coroutine has stored it.
 */
using System;
using System.Collections;
using UnityEngine;

public class FreeGameModeInitializerComponent : MonoBehaviour
{
    #region UnityObjectReferences
    public VictoryConditionComponent victoryConditionComponent;
    public WavesOfCharactersControllerComponent wavesOfCharactersControllerComponent;
    public GameObject initialSpawnMimsesPrefab;
    public GameObject firstStructure;
    public GameObject spawnEventPredefinedObject;
    public GameObject spawnZombieEventPrefab;
    public GameObject spawnTornadoEventPrefab;
    public GameObject spawnRainEventPrefab;
    public GameObject spawnMeteorShowerEventPrefab;
    public GameObject spawnEvilPlantsEventPrefab;
    public GameObject spawnEarthquakeEventPrefab;
    public GameObject spawnAcidRainEventPrefab;
    public GameObject cureZombiesPrefab;
    public StructureToSeedData[] treesToSeed;
    public StructureToSeedData[] bioWeedToSeed;
    public StructureToSeedData[] crystalsToSeed;
    public GameObject genericSmellBasedObjectSpawnTemplate;
    #endregion

    #region Unity Configurable values
    public string startText = "Place your Tower!";
    public string startTextKey = string.Empty; // if TextManger will find key for this, then it will take text from him

    /// <summary>
    /// Bounds of the event spawn interval: a progression curve value of 1 maps to
    /// maxEventSpawnInterval and 0 maps to this minimum (see AddSpawningEventObject).
    /// </summary>
    public float minEventSpawnInterval = 10f;
    public float maxEventSpawnInterval = 100f;

    /// <summary>
    /// Scales every interval key by event occurrence: occurrence 1 uses this minimum multiplier
    /// (shortest intervals) and occurrence 0 uses maxEventIntervalMultiplier.
    /// </summary>
    public float minEventIntervalMultiplier = 0.3f;
    public float maxEventIntervalMultiplier = 1.0f;

    /// <summary>
    /// Key values (0..1) pick a point between the min and max spawn interval, and key times are
    /// multiplied by eventSpawnIntervalProgressionLength; with these defaults the interval drifts
    /// from the max toward the midpoint across 3600 time units.
    /// </summary>
    public AnimationCurve eventSpawnIntervalProgression = AnimationCurve.Linear(0, 1, 1, 0.5f);
    public float eventSpawnIntervalProgressionLength = 3600f;

    /// <summary>
    /// Plant age ratio over elapsed time for the post-seeding growth task; the time of the last key
    /// sets how long that task runs.
    /// </summary>
    public AnimationCurve vegetationFastForwardGrowth = AnimationCurve.Linear(0, 0, 3, 1f);
    /// <summary>
    /// Multiplier applied to the stage's MinWindSpeed and MaxWindSpeed factors.
    /// </summary>
    public float baseMaxWindSpeed = 5;

    /// <summary>
    /// Per-cell seeding densities: each is multiplied by the stage density factor and by the grid
    /// cell count to get the number of placement attempts.
    /// </summary>
    public float baseMaxTreesDensity = 0.1f;
    public float baseMaxBioWeedDensity = 0.01f;
    /// <summary>
    /// Bounds for the drop refresh interval: attraction intensity 1 gives the min and intensity 0
    /// gives the max.
    /// </summary>
    public float baseMinCharacterDropInterval = 1;
    public float baseMaxCharacterDropInterval = 3;
    /// <summary>
    /// Passed unchanged as maxEnemiesDensity to the island-overrun lose condition.
    /// </summary>
    public float baseIslandOverrunDensity = 0.1f;

    /// <summary>
    /// Written into the DifficultyLevelManager when the mode starts.
    /// </summary>
    public int difficultyLevel = 1;

    /// <summary>
    /// Localization format keys handed to the matching victory sub-conditions.
    /// </summary>
    public string gemsCountVictoryConditionFormatKey = string.Empty;
    public string biomassCountVictoryConditionFormatKey = string.Empty;
    public string mimsCountVictoryConditionFormatKey = string.Empty;
    public string timeToEndVictoryConditionFormatKey = string.Empty;
    public string clearIslandVictoryConditionFormatKey = string.Empty;
    public string wavesFinishedVictoryConditionFormatKey = string.Empty;

    /// <summary>
    /// Localization format keys handed to the matching lose sub-conditions.
    /// </summary>
    public string mimsCountLoseConditionFormatKey = string.Empty;
    public string astronautDeathLoseConditionFormatKey = string.Empty;
    public string captainDeathLoseConditionFormatKey = string.Empty;
    public string shamanDeathLoseConditionFormatKey = string.Empty;
    public string officerDeathLoseConditionFormatKey = string.Empty;
    public string superiorDeathLoseConditionFormatKey = string.Empty;
    public string islandOverrunLoseConditionFormatKey = string.Empty;
    public string timeToEndLoseConditionFormatKey = string.Empty;
    #endregion

    #region Helper variables
    /// <summary>
    /// Null until the start coroutine finds the mode data; StructurePlaced and the generators it
    /// calls all read from it.
    /// </summary>
    private FreeGameModeData FreeModeGameData { get; set; }

    /// <summary>
    /// One weighted candidate for random seeding; weights are relative, and a candidate is picked
    /// in proportion to its weight among its array.
    /// </summary>
    [Serializable]
    public class StructureToSeedData
    {
        public GameObject prefab;
        public float weight;
    }

    /// <summary>
    /// State the growth task carries from one tick to the next: the curve, the plants to age, and
    /// the elapsed time.
    /// </summary>
    private class FastForwardGrowthTaskData
    {
        public AnimationCurve growthCurve;
        public FruitPlantComponent[] fruitPlantsComponents;
        public float currentTime;
    }
    #endregion

    #region UnityCalls
    /// <summary>
    /// Fails fast if any required inspector reference is unset. Each check throws with that field's
    /// name, so missing wiring shows up at load rather than mid-game.
    /// </summary>
    private void Awake()
    {
        if (firstStructure == null)
            throw new NullReferenceException("firstStructure");
        if (spawnEventPredefinedObject == null)
            throw new NullReferenceException("spawnEventPredefinedObject");
        if (initialSpawnMimsesPrefab == null)
            throw new NullReferenceException("initialSpawnMimsesPrefab");
        if (spawnZombieEventPrefab == null)
            throw new NullReferenceException("spawnZombieEventPrefab");
        if (spawnTornadoEventPrefab == null)
            throw new NullReferenceException("spawnTornadoEventPrefab");
        if (spawnRainEventPrefab == null)
            throw new NullReferenceException("spawnRainEventPrefab");
        if (spawnMeteorShowerEventPrefab == null)
            throw new NullReferenceException("spawnMeteorShowerEventPrefab");
        if (spawnEvilPlantsEventPrefab == null)
            throw new NullReferenceException("spawnEvilPlantsEventPrefab");
        if (spawnEarthquakeEventPrefab == null)
            throw new NullReferenceException("spawnEarthquakeEventPrefab");
        if (spawnAcidRainEventPrefab == null)
            throw new NullReferenceException("spawnAcidRainEventPrefab");
        if (cureZombiesPrefab == null)
            throw new NullReferenceException("cureZombiesPrefab");
        if (genericSmellBasedObjectSpawnTemplate == null)
            throw new NullReferenceException("genericSmellBasedObjectSpawnTemplatePrefab");
        if (victoryConditionComponent == null)
            throw new NullReferenceException("victoryConditionComponent");
        if (wavesOfCharactersControllerComponent == null)
            throw new NullReferenceException("wavesOfCharactersControllerComponent");
    }

    private void Start()
    {
        // The mode data arrives through LevelLoader.Arguments, so setup happens in a coroutine
        // instead of directly in Start.
        StartCoroutine(StartFreeGameModeUserControlState());
    }
    #endregion
    #region Helper methods
    private IEnumerator StartFreeGameModeUserControlState()
    {
        // Resumes after the current frame has been rendered, so every Start of this frame has
        // already run before the arguments are read.
        yield return new WaitForEndOfFrame();
        if (LevelLoader.Arguments == null)
            throw new GameException("Missing 'FreeGameModeData' argument in LevelLoader.Argument");
        // Takes the first FreeGameModeData among the arguments; any later ones are ignored.
        int index = Array.FindIndex(LevelLoader.Arguments, x => x is FreeGameModeData);
        if (index < 0)
            throw new GameException("Missing 'FreeGameModeData' argument in LevelLoader.Argument");
        FreeGameModeData data = LevelLoader.Arguments[index] as FreeGameModeData;
        FreeModeGameData = data;
        // Uses the inspector text unless a key is set. A key that fails to resolve gets a visible
        // placeholder and an error log, and does not throw.
        string text = startText;
        if (!string.IsNullOrEmpty(startTextKey))
        {
            bool success = GameRoot.Instance.TextManager.TryGetText(startTextKey, out text);
            if (!success)
            {
                text = "------misssing text---------";
                Debug.LogError("missing key: " + startTextKey);
            }
        }

        // Sets difficulty before the placement state exists, so everything created afterwards sees
        // the configured level.
        GameRoot.Instance.DifficultyLevelManager.DifficultyLevel = difficultyLevel;
        // Only the first-structure placement is set up here; StructurePlaced is the callback that
        // runs the rest of the level setup once the player places it.
        GameRoot.Instance.UserControlState = new FreeGameModeStartUserControlState(firstStructure, GameCursor.Construct,
             GameCursor.ConstructImpossible, SoundName.ConstructionPlace, text, StructurePlaced);        
    }

    /// <summary>
    /// Runs once the first structure is down. The order matters: vegetation is seeded before
    /// characters and event spawners, and victory conditions come last.
    /// </summary>
    private void StructurePlaced(IStructure placedStructure)
    {
        GameRoot.Instance.ResourcesManager.GemsStorageManager.Add(FreeModeGameData.GemsCount);

        if (FreeModeGameData.CurableZombies)
        {
            Instantiate(cureZombiesPrefab);
        }

        //Predef seeding objects
        var createdObjects = new System.Collections.Generic.List<IStructure>();
        // Crystals get 100 extra placement tries each. Their result is not added to
        // createdObjects, so crystals are left out of the growth fast-forward.
        this.SeedStructuresByCount(FreeModeGameData.StageSettings.MiningCrystalsCount, this.crystalsToSeed, 100);
        createdObjects.AddRange(this.SeedStructuresByDensity(FreeModeGameData.StageSettings.BioWeedDensity * this.baseMaxBioWeedDensity, bioWeedToSeed));
        // Trees start at the curve's value at time 0 (0 with the default curve), which matches the
        // first tick of the growth task below.
        float currentPlantAgeProgress = vegetationFastForwardGrowth.Evaluate(0f);
        var seededTrees = this.SeedStructuresByDensity(FreeModeGameData.StageSettings.TreesDensity * baseMaxTreesDensity, treesToSeed);
        foreach (var seededTree in seededTrees)
        {
            // Every tree prefab must carry a FruitPlantComponent: GetComponent returns null
            // otherwise, and the next line would throw.
            FruitPlantComponent plantComponent = seededTree.GameObject.GetComponent<FruitPlantComponent>();
            plantComponent.initialAgeRatio = currentPlantAgeProgress;
        }
        createdObjects.AddRange(seededTrees);

        //Fast forward vegetation growth
        FruitPlantComponent[] fruitPlants = createdObjects.ToArray().ConvertLoosy(
            x => x.GameObject.GetComponent<FruitPlantComponent>() != null,
            x => x.GameObject.GetComponent<FruitPlantComponent>());
        // Both lambdas test for and then fetch the FruitPlantComponent. The aim is that only
        // seeded objects with one, from the trees and bio-weed, are aged by the task.
        var growthTaskData = new FastForwardGrowthTaskData();
        growthTaskData.fruitPlantsComponents = fruitPlants;
        growthTaskData.growthCurve = this.vegetationFastForwardGrowth;
        growthTaskData.currentTime = 0f;
        var growthTask = new DelegatedTask<FastForwardGrowthTaskData>((task, dTime) =>
        {
            // Each tick adds its time step and sets every plant's age to maxAge times the curve
            // value. With the default curve, 1.5 elapsed gives 0.5 * maxAge.
            task.TaskData.currentTime += dTime;
            float plantAgeProgress = task.TaskData.growthCurve.Evaluate(task.TaskData.currentTime);

            foreach (FruitPlantComponent component in task.TaskData.fruitPlantsComponents)
            {
                // Plants destroyed or removed during the fast-forward are skipped instead of being
                // written to.
                if (component != null && !component.IsDestroyed)
                {
                    component.CurrentAge = component.maxAge * plantAgeProgress;
                }
            }

            // The task keeps running until elapsed time reaches the last key's time (3 with the
            // default curve). Its final tick evaluates at or past that key, so plants finish at
            // the curve's end value.
            if (task.TaskData.growthCurve.keys.Last().time > task.TaskData.currentTime)
            {
                return TaskResult.Continue;
            }
            return TaskResult.End;
        }, null, growthTaskData);
        GameRoot.Instance.TaskManager.Add(growthTask);

        //Set weather settings
        GameRoot.Instance.EnvironmentManager.MinWindSpeed = FreeModeGameData.StageSettings.MinWindSpeed * this.baseMaxWindSpeed;
        GameRoot.Instance.EnvironmentManager.MaxWindSpeed = FreeModeGameData.StageSettings.MaxWindSpeed * this.baseMaxWindSpeed;

        //Spawn initial characters
        SpawnInitialCharacters(FreeModeGameData, placedStructure.Position);

        //Create drop animals objects
        GenerateAnimalDropObjects(FreeModeGameData);

        //Create spawn resources objects
        GenerateSpawningEventsObjects();

        // Start waves
        if (FreeModeGameData.WavesData != null)
        {
            // Waves are optional: without WavesData no waves start, and the waves-finished victory
            // condition has nothing to observe.
            wavesOfCharactersControllerComponent.StartWaves(FreeModeGameData.WavesData);
        }

        // Setup victory conditions
        CreateVictoryAndFailConditions(FreeModeGameData);
    }

    /// <summary>
    /// Places the starting prefab at the first structure's position, then broadcasts one
    /// character-creation message per requested character of each type, all at that same position
    /// with no rotation.
    /// </summary>
    private void SpawnInitialCharacters(FreeGameModeData data, Vector3 position)
    {
        Instantiate(initialSpawnMimsesPrefab, position, Quaternion.identity);

        // One CharacterCreationData and one message are reused for every broadcast; only
        // CharacterType changes between them, so each broadcast carries the type set just before
        // it.
        CharacterCreationData creationData = new CharacterCreationData();
        var msg = new CreateCharecterMessage(creationData, new Vector3Wrapper(position), new QuaternionWrapper(Quaternion.identity), null);
        for (int i = 0; i < data.WorkersCount; ++i)
        {
            creationData.CharacterType = CharacterType.MimsWorker;
            Messenger.Broadcast(MessangerMessage.CreateCharacter, msg);
        }
        for (int i = 0; i < data.GuardiansCount; ++i)
        {
            creationData.CharacterType = CharacterType.MimsGuardian;
            Messenger.Broadcast(MessangerMessage.CreateCharacter, msg);
        }

        for (int i = 0; i < data.AstronautsCount; ++i)
        {
            creationData.CharacterType = CharacterType.Astronaut;
            Messenger.Broadcast(MessangerMessage.CreateCharacter, msg);
        }

        for (int i = 0; i < data.CaptainsCount; ++i)
        {
            creationData.CharacterType = CharacterType.MimsCaptain;
            Messenger.Broadcast(MessangerMessage.CreateCharacter, msg);
        }
        for (int i = 0; i < data.OfficersCount; ++i)
        {
            creationData.CharacterType = CharacterType.MimsOfficer;
            Messenger.Broadcast(MessangerMessage.CreateCharacter, msg);
        }
        for (int i = 0; i < data.ShamansCount; ++i)
        {
            creationData.CharacterType = CharacterType.MimsShaman;
            Messenger.Broadcast(MessangerMessage.CreateCharacter, msg);
        }
        for (int i = 0; i < data.SuperiorsCount; ++i)
        {
            // The superiors count spawns MimsFarmer, the same type the superior-death lose
            // condition watches.
            creationData.CharacterType = CharacterType.MimsFarmer;
            Messenger.Broadcast(MessangerMessage.CreateCharacter, msg);
        }
    }

    /// <summary>
    /// For each of count objects, it picks a weighted prefab and tries up to
    /// additionalTriesPerObject + 1 random cells with random orientations, placing at the first
    /// valid one. An object that finds no valid cell is dropped, so fewer than count structures may
    /// come back. Empty candidates give an empty result.
    /// </summary>
    private IStructure[] SeedStructuresByCount(int count, StructureToSeedData[] structuresToSeed, int additionalTriesPerObject)
    {
        if (structuresToSeed.Length == 0)
        {
            return new IStructure[0];
        }

        var structures = new System.Collections.Generic.List<IStructure>();

        float[] weigths = structuresToSeed.Convert(x => x.weight);
        int width = GameRoot.Instance.TerrainGrid.gridData.xRes;
        int length = GameRoot.Instance.TerrainGrid.gridData.zRes;
        for (int cnt = 0; cnt < count; ++cnt)
        {
            var objectToSeed = ArrayTools.GetRandomItemByWeights(structuresToSeed, weigths);
            StructurePrebuildDataComponent prebuildData = objectToSeed.prefab.GetComponent<StructurePrebuildDataComponent>();
            IStructurePrebuildData prebuild = prebuildData.PrebuildData;

            for (int i = 0; i < additionalTriesPerObject + 1; ++i)
            {
                // Random.Range with int arguments excludes the upper bound, so orientation is one
                // of the values 0 to 3.
                StructureOrientation orientation = (StructureOrientation)UnityEngine.Random.Range(0, 4);
                int x = UnityEngine.Random.Range(0, width);
                int z = UnityEngine.Random.Range(0, length);
                Cell cell = new Cell(x, z);
                if (GameRoot.Instance.GridSystem.IsPlacementValid(prebuild, cell, orientation))
                {
                    structures.Add(GameRoot.Instance.GridSystem.PlaceStructure(prebuild, cell, orientation));
                    break;
                }
            }
        }

        return structures.ToArray();
    }

    /// <summary>
    /// Makes width * length * density placement attempts with one random cell each, so density is
    /// an upper bound on coverage. For example, a 200x200 grid at 0.5 * 0.1 gives 2000 attempts and
    /// at most 2000 structures. Invalid cells are simply skipped.
    /// </summary>
    private IStructure[] SeedStructuresByDensity(float density, StructureToSeedData[] structuresToSeed)
    {
        if (structuresToSeed.Length == 0)
        {
            return new IStructure[0];
        }

        var structures = new System.Collections.Generic.List<IStructure>();

        float[] weigths = structuresToSeed.Convert(x => x.weight);
        int width = GameRoot.Instance.TerrainGrid.gridData.xRes;
        int length = GameRoot.Instance.TerrainGrid.gridData.zRes;
        // The cast truncates, so a product below 1 gives zero attempts.
        int treesCount = (int)(width * length * density);
        for (int i = 0; i < treesCount; ++i)
        {
            var objectToSeed = ArrayTools.GetRandomItemByWeights(structuresToSeed, weigths);
            StructurePrebuildDataComponent prebuildData = objectToSeed.prefab.GetComponent<StructurePrebuildDataComponent>();
            IStructurePrebuildData prebuild = prebuildData.PrebuildData;
            StructureOrientation orientation = (StructureOrientation)UnityEngine.Random.Range(0, 4);
            int x = UnityEngine.Random.Range(0, width);
            int z = UnityEngine.Random.Range(0, length);
            Cell cell = new Cell(x, z);
            if (GameRoot.Instance.GridSystem.IsPlacementValid(prebuild, cell, orientation))
            {
                structures.Add(GameRoot.Instance.GridSystem.PlaceStructure(prebuild, cell, orientation));
            }
        }

        return structures.ToArray();
    }

    /// <summary>
    /// Builds one smell-based spawner per predator and per pest attraction entry under a parent
    /// that starts inactive. The children stay inactive in the hierarchy until all of them are
    /// configured and then become active together at the end.
    /// </summary>
    private void GenerateAnimalDropObjects(FreeGameModeData data)
    {
        GameObject animalsParentGo = new GameObject("_AnimalsDrop");
        animalsParentGo.SetActive(false);

        if (data.PredatorsAttractionData != null)
        {
            foreach (FreeGameModeData.AnimalAttractionData attractionData in data.PredatorsAttractionData)
            {
                GameObject go = Instantiate(this.genericSmellBasedObjectSpawnTemplate) as GameObject;
                go.transform.parent = animalsParentGo.transform;
                GenericSmellBasedObjectSpawnComponent component = go.SafeGetComponent<GenericSmellBasedObjectSpawnComponent>();
                component.isCharacterDrop = true;
                component.gameEventType = GameEventType.Predators;
                component.characterType = attractionData.CharacterType;
                // Smell thresholds in the data are fractions that are scaled by the config's
                // maximum animal-smell value. Pests below use the fruit-smell maximum instead.
                component.minSmell = attractionData.MinSmell * GameRoot.Instance.Config.MaxAnimalsSmellIndicatorValue;
                component.maxSmell = attractionData.MaxSmell * GameRoot.Instance.Config.MaxAnimalsSmellIndicatorValue;
                // Blends the base intervals by intensity: with bounds 1 and 3, intensity 1 gives
                // 1, 0 gives 3, and 0.25 gives 0.25 * 1 + 0.75 * 3 = 2.5.
                component.refreshInterval = attractionData.AttractionIntensity * this.baseMinCharacterDropInterval
                    + (1 - attractionData.AttractionIntensity) * this.baseMaxCharacterDropInterval;
                // Spawn probability rises linearly across the smell range. When min equals max,
                // the division is skipped and the component keeps its own value.
                if (component.maxSmell != component.minSmell)
                {
                    component.propabilityPerSmell = 1 / (component.maxSmell - component.minSmell);
                }
                component.animalSmell = true;
                component.objectPrefab = GameRoot.Instance.CharactersDropObjectManager.GetDropObjectForCharacter(attractionData.CharacterType);
                go.SetActive(true);
            }
        }

        if (data.PestsAttractionData != null)
        {
            foreach (FreeGameModeData.AnimalAttractionData attractionData in data.PestsAttractionData)
            {
                GameObject go = Instantiate(this.genericSmellBasedObjectSpawnTemplate) as GameObject;
                go.transform.parent = animalsParentGo.transform;
                GenericSmellBasedObjectSpawnComponent component = go.SafeGetComponent<GenericSmellBasedObjectSpawnComponent>();
                component.isCharacterDrop = true;
                component.gameEventType = GameEventType.Pests;
                component.characterType = attractionData.CharacterType;
                component.minSmell = attractionData.MinSmell * GameRoot.Instance.Config.MaxFruitsSmellIndicatorValue;
                component.maxSmell = attractionData.MaxSmell * GameRoot.Instance.Config.MaxFruitsSmellIndicatorValue;
                component.refreshInterval = attractionData.AttractionIntensity * this.baseMinCharacterDropInterval
                    + (1 - attractionData.AttractionIntensity) * this.baseMaxCharacterDropInterval;
                if (component.maxSmell != component.minSmell)
                {
                    component.propabilityPerSmell = 1 / (component.maxSmell - component.minSmell);
                }
                component.fruitSmell = true;
                component.objectPrefab = GameRoot.Instance.CharactersDropObjectManager.GetDropObjectForCharacter(attractionData.CharacterType);
                go.SetActive(true);
            }
        }

        animalsParentGo.SetActive(true);
    }

    /// <summary>
    /// Adds victory sub-conditions and then lose sub-conditions under two holders placed beneath
    /// the victory component. Each holder stays inactive until it has been filled. A single
    /// priority counter starts at 0 and drops by one per sub-condition, so earlier ones rank higher
    /// and lose conditions rank below the victory ones created before them.
    /// </summary>
    private void CreateVictoryAndFailConditions(FreeGameModeData data)
    {
        int priority = 0;

        //Victory Conditions

        var victoryGameObject = this.victoryConditionComponent.gameObject;
        var victorySubConditionsGameObject = new GameObject("SubConditionsVictory");
        victorySubConditionsGameObject.SetActive(false);
        victorySubConditionsGameObject.transform.parent = victoryGameObject.transform;

        if (data.VictoryConditionsSettings.GemsCountEnabled)
        {
            GemsCountVictorySubConditionComponent gemComponent =
                this.CreateObjectForSubCondition<GemsCountVictorySubConditionComponent>(victorySubConditionsGameObject.transform, this.victoryConditionComponent);
            gemComponent.targetGems = data.VictoryConditionsSettings.GemsCount;
            gemComponent.formatKey = this.gemsCountVictoryConditionFormatKey;
            gemComponent.priority = priority--;
        }
        if (data.VictoryConditionsSettings.BiomassCountEnabled)
        {
            BioMassCountVictorySubConditionComponent bioMassComponent =
                this.CreateObjectForSubCondition<BioMassCountVictorySubConditionComponent>(victorySubConditionsGameObject.transform, this.victoryConditionComponent);
            bioMassComponent.targetBioMass = data.VictoryConditionsSettings.BiomassCount;
            bioMassComponent.formatKey = this.biomassCountVictoryConditionFormatKey;
            bioMassComponent.priority = priority--;
        }
        if (data.VictoryConditionsSettings.MimsesCountEnabled)
        {
            // Victory is reached once workers plus guardians reach at least MimsesCount; until
            // then this condition reports Unresolved.
            var component = CreateObjectForCharacterCountSubCondition(victorySubConditionsGameObject.transform, this.victoryConditionComponent,
                new CharacterType[] { CharacterType.MimsWorker, CharacterType.MimsGuardian },
                data.VictoryConditionsSettings.MimsesCount, EqualityType.GreaterOrEqual, ObjectiveState.Victory, ObjectiveState.Unresolved,
                this.mimsCountVictoryConditionFormatKey);
            component.priority = priority--;
        }
        if (data.VictoryConditionsSettings.TimeToEndEnabled)
        {
            var victorySubCondition = this.CreateObjectForSubCondition<TimeEndedVictorySubConditionComponent>(victorySubConditionsGameObject.transform, this.victoryConditionComponent);
            victorySubCondition.signalConditionAs = ObjectiveState.Victory;
            victorySubCondition.minutes = data.VictoryConditionsSettings.TimeToEnd;
            victorySubCondition.signalOnce = true;
            victorySubCondition.formatKey = this.timeToEndVictoryConditionFormatKey;
            victorySubCondition.priority = priority--;
        }
        if (data.VictoryConditionsSettings.WavesFinishedEnabled)
        {
            // Waves-finished adds two sub-conditions, which uses two priority steps: one tracks
            // the wave controller, and one is met when no characters with the Prey relation to the
            // player remain.
            var victorySubCondition = this.CreateObjectForSubCondition<WavesFinishedVictorySubConditionComponent>(victorySubConditionsGameObject.transform, this.victoryConditionComponent);
            victorySubCondition.formatKey = this.wavesFinishedVictoryConditionFormatKey;
            victorySubCondition.SetWavesOfCharactersController(this.wavesOfCharactersControllerComponent);
            victorySubCondition.priority = priority--;

            var victorySubCondition2 = this.CreateObjectForSubCondition<CharactersCountVictorySubConditionComponent>(
                victorySubConditionsGameObject.transform, this.victoryConditionComponent);
            var charactersCollection = new CharacterPredicatesCollection()
            {
                predicates = new[] { new CharacterPredicate() { relationsToPlayer = new[] { CharactersRelation.Prey } } }
            };
            victorySubCondition2.targetCharacters = charactersCollection;
            victorySubCondition2.targetCharactersCount = 0;
            victorySubCondition2.equality = EqualityType.LessOrEqual;
            victorySubCondition2.signalConditionAs = ObjectiveState.Victory;
            victorySubCondition2.signalConditionUnresolvedAs = ObjectiveState.Unresolved;
            victorySubCondition2.formatKey = this.clearIslandVictoryConditionFormatKey;
            victorySubCondition2.priority = priority--;
        }

        // A priority still at 0 means no victory sub-condition was added. A dummy at int.MinValue
        // then fills the holder, and the lose conditions that follow start again at 0.
        if (priority == 0)
        {
            var dummy = this.CreateObjectForSubCondition<DummyVictorySubConditionComponent>(victorySubConditionsGameObject.transform, this.victoryConditionComponent);
            dummy.priority = int.MinValue;
        }

        //Lose Conditions
        victorySubConditionsGameObject.SetActive(true);
        var loseSubConditionsGameObject = new GameObject("SubConditionsLose");
        loseSubConditionsGameObject.SetActive(false);
        loseSubConditionsGameObject.transform.parent = victoryGameObject.transform;

        if (data.LoseConditionsSettings.AstronautDeathEnabled)
        {
            // Each death condition fails once the count of that type drops to 0 or below. While
            // unresolved it reports Victory, the same as the other lose sub-conditions built here.
            var component = CreateObjectForCharacterCountSubCondition(loseSubConditionsGameObject.transform, this.victoryConditionComponent,
                new CharacterType[] { CharacterType.Astronaut },
                0, EqualityType.LessOrEqual, ObjectiveState.Failed, ObjectiveState.Victory,
                this.astronautDeathLoseConditionFormatKey);
            component.priority = priority--;
        }

        if (data.LoseConditionsSettings.CaptainDeathEnabled)
        {
            var component = CreateObjectForCharacterCountSubCondition(loseSubConditionsGameObject.transform, this.victoryConditionComponent,
                new CharacterType[] { CharacterType.MimsCaptain },
                0, EqualityType.LessOrEqual, ObjectiveState.Failed, ObjectiveState.Victory,
                this.captainDeathLoseConditionFormatKey);
            component.priority = priority--;
        }

        if (data.LoseConditionsSettings.MimsesCountEnabled)
        {
            // Fails when workers plus guardians fall to MimsesCount or fewer.
            var component = CreateObjectForCharacterCountSubCondition(loseSubConditionsGameObject.transform, this.victoryConditionComponent,
                new CharacterType[] { CharacterType.MimsWorker, CharacterType.MimsGuardian },
                data.LoseConditionsSettings.MimsesCount, EqualityType.LessOrEqual, ObjectiveState.Failed, ObjectiveState.Victory,
                this.mimsCountLoseConditionFormatKey);
            component.priority = priority--;
        }

        if (data.LoseConditionsSettings.OfficerDeathEnabled)
        {
            var component = CreateObjectForCharacterCountSubCondition(loseSubConditionsGameObject.transform, this.victoryConditionComponent,
                new CharacterType[] { CharacterType.MimsOfficer },
                0, EqualityType.LessOrEqual, ObjectiveState.Failed, ObjectiveState.Victory,
                this.officerDeathLoseConditionFormatKey);
            component.priority = priority--;
        }

        if (data.LoseConditionsSettings.ShamanDeathEnabled)
        {
            var component = CreateObjectForCharacterCountSubCondition(loseSubConditionsGameObject.transform, this.victoryConditionComponent,
                new CharacterType[] { CharacterType.MimsShaman },
                0, EqualityType.LessOrEqual, ObjectiveState.Failed, ObjectiveState.Victory,
                this.shamanDeathLoseConditionFormatKey);
            component.priority = priority--;
        }

        if (data.LoseConditionsSettings.SuperiorDeathEnabled)
        {
            var component = CreateObjectForCharacterCountSubCondition(loseSubConditionsGameObject.transform, this.victoryConditionComponent,
                new CharacterType[] { CharacterType.MimsFarmer },
                0, EqualityType.LessOrEqual, ObjectiveState.Failed, ObjectiveState.Victory,
                this.superiorDeathLoseConditionFormatKey);
            component.priority = priority--;
        }

        if (data.LoseConditionsSettings.TimeToEndEnabled)
        {
            // The same timer component as the victory timer, but with its signals inverted:
            // reaching the time fails the level and otherwise reports Victory. Unlike the victory
            // timer, signalOnce is not set here.
            var loseSubCondition = this.CreateObjectForSubCondition<TimeEndedVictorySubConditionComponent>(loseSubConditionsGameObject.transform, this.victoryConditionComponent);
            loseSubCondition.signalConditionAs = ObjectiveState.Failed;
            loseSubCondition.signalConditionUnresolvedAs = ObjectiveState.Victory;
            loseSubCondition.minutes = data.LoseConditionsSettings.TimeToEnd;
            loseSubCondition.formatKey = this.timeToEndLoseConditionFormatKey;
            loseSubCondition.priority = priority--;
        }

        if (data.LoseConditionsSettings.IslandOverrunEnabled)
        {
            var sub = this.CreateObjectForSubCondition<IslandOverrunVictorySubConditionComponent>(loseSubConditionsGameObject.transform, this.victoryConditionComponent);
            sub.maxEnemiesDensity = baseIslandOverrunDensity;
            sub.formatKey = this.islandOverrunLoseConditionFormatKey;
            sub.priority = priority--;
        }

        loseSubConditionsGameObject.SetActive(true);
    }

    /// <summary>
    /// Creates a character-count sub-condition whose single predicate matches any of the given
    /// types, then copies in the comparison, the target count, both signal states and the format
    /// key.
    /// </summary>
    CharactersCountVictorySubConditionComponent CreateObjectForCharacterCountSubCondition(Transform parent, VictoryConditionComponent victoryConditionComponent,
        CharacterType[] charactertTypes, int targetCount, EqualityType equalityType, ObjectiveState signalConditionAs, ObjectiveState signalUnresolvedAs,
        string formatKey)
    {
        var component = this.CreateObjectForSubCondition<CharactersCountVictorySubConditionComponent>(parent,
            this.victoryConditionComponent);
        var characterPredicatesCollection = new CharacterPredicatesCollection()
        {
            predicates = new[] { new CharacterPredicate() { characterTypes = charactertTypes } }
        };
        component.targetCharacters = characterPredicatesCollection;
        component.equality = equalityType;
        component.targetCharactersCount = targetCount;
        component.signalConditionAs = signalConditionAs;
        component.signalConditionUnresolvedAs = signalUnresolvedAs;
        component.formatKey = formatKey;
        return component;
    }

    /// <summary>
    /// Creates a named child object under parent, adds T to it and links the new component to the
    /// victory component. The name is the type name with "Component" removed, for example
    /// "GemsCountVictorySubCondition".
    /// </summary>
    private T CreateObjectForSubCondition<T>(Transform parent, VictoryConditionComponent victoryConditionComponent) where T : IVictorySubConditionComponent
    {
        var victorySubConditionObject = new GameObject(typeof(T).Name.Replace("Component", string.Empty));
        victorySubConditionObject.transform.parent = parent;
        T victorySubCondition = victorySubConditionObject.AddComponent<T>();
        victorySubCondition.parent = victoryConditionComponent;
        return victorySubCondition;
    }

    private void GenerateSpawningEventsObjects()
    {
        // The template is deactivated so each Instantiate copy starts inactive and is fully
        // configured before AddSpawningEventObject activates it.
        this.spawnEventPredefinedObject.SetActive(false);
        GameObject parentGo = new GameObject("_EventsSpawning");

        //Zombies
        if (FreeModeGameData.ZombieEventOccurence > 0)
        {
            this.AddSpawningEventObject(parentGo, this.spawnZombieEventPrefab, GameEventType.Zombie, FreeModeGameData.ZombieEventOccurence);
        }

        //Acid Rain
        if (FreeModeGameData.AcidRainEventOccurence > 0)
        {
            this.AddSpawningEventObject(parentGo, this.spawnAcidRainEventPrefab, GameEventType.AcidRain, FreeModeGameData.AcidRainEventOccurence);
        }

        //Rain
        if (FreeModeGameData.RainEventOccurence > 0)
        {
            this.AddSpawningEventObject(parentGo, this.spawnRainEventPrefab, GameEventType.Rain, FreeModeGameData.RainEventOccurence);
        }

        //Earthquake
        if (FreeModeGameData.EarthquakeEventOccurence > 0)
        {
            this.AddSpawningEventObject(parentGo, this.spawnEarthquakeEventPrefab, GameEventType.Earthquake, FreeModeGameData.EarthquakeEventOccurence);
        }

        //Evil Plants
        if (FreeModeGameData.EvilPlantsEventOccurence > 0)
        {
            this.AddSpawningEventObject(parentGo, this.spawnEvilPlantsEventPrefab, GameEventType.EvilPlants, FreeModeGameData.EvilPlantsEventOccurence);
        }

        //Meteor Shower
        if (FreeModeGameData.MeteorShowerEventOccurence > 0)
        {
            this.AddSpawningEventObject(parentGo, this.spawnMeteorShowerEventPrefab, GameEventType.MeteorShower, FreeModeGameData.MeteorShowerEventOccurence);
        }

        //Tornado
        if (FreeModeGameData.TornadoEventOccurence > 0)
        {
            this.AddSpawningEventObject(parentGo, spawnTornadoEventPrefab, GameEventType.Tornado, FreeModeGameData.TornadoEventOccurence);
        }

        parentGo.SetActive(true);
    }

    /// <summary>
    /// Clones the event template, points it at eventPrefab and the event type, and then rebuilds
    /// its spawn interval curve from the progression curve, scaled by how often the event should
    /// occur.
    /// </summary>
    private void AddSpawningEventObject(GameObject parentGO, GameObject eventPrefab, GameEventType gameEventType, float eventOccurence)
    {
        GameObject newEvent = Instantiate(this.spawnEventPredefinedObject) as GameObject;
        newEvent.transform.parent = parentGO.transform;
        SpawnGameObjectByCurvesAsGameEventComponent component = newEvent.GetComponent<SpawnGameObjectByCurvesAsGameEventComponent>();
        component.prefab = eventPrefab;
        component.spawnAsGameEventType = gameEventType;

        // Interpolates the multiplier by occurrence: with 0.3 and 1.0, an occurrence of 0.5 gives
        // 0.15 + 0.5 = 0.65, so more frequent events get shorter intervals.
        float weight = this.minEventIntervalMultiplier * eventOccurence + this.maxEventIntervalMultiplier * (1.0f - eventOccurence);
        // AnimationCurve.keys returns a copy, which is why the edited array is assigned back to
        // the component's curve further down.
        Keyframe[] keys = this.eventSpawnIntervalProgression.keys;
        for (int i = 0; i < keys.Length; ++i)
        {
            float baseValue = keys[i].value;
            // Maps each key value between the interval bounds: with 10 and 100, a value of 1 gives
            // 100 and 0.5 gives 55. With weight 0.65, these become 65 and 35.75.
            float randomValue = this.maxEventSpawnInterval * baseValue +
                this.minEventSpawnInterval * (1 - baseValue);
            keys[i].value = randomValue * weight;

            // Stretches normalized key times to the progression length (0..1 becomes 0..3600 by
            // default). Tangents are zeroed because the original slopes do not fit the rescaled
            // values and times.
            keys[i].time = keys[i].time * eventSpawnIntervalProgressionLength;
            keys[i].inTangent = 0;
            keys[i].outTangent = 0;

            if (i == 0)
            {
                // Only the first interval is randomized, to between one and two times its value
                // (65 becomes anywhere from 65 to 130), so events of different types do not start
                // in step.
                keys[i].value += keys[i].value * UnityEngine.Random.value;
            }
        }

        component.spawnIntervalTime.keys = keys;

        newEvent.SetActive(true);
    }
    #endregion
}
