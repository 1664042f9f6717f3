/*
 * Builds test levels by registering builder callbacks with EngineHost under a level name, loading
 * one, and stepping one 0.02-second frame so the new objects initialise before the test reads
 * GameRoot.Instance. Load composes a single level from the example level, the HUD text models and
 * the caller's objects. The free-mode path registers three levels (menu, loading scene and island)
 * but loads only the menu. StartFreeMode then clicks the menu's start button and runs the engine,
 * and the menu names the loading scene as its next level. Widget wraps plain values in
 * SimpleValueComponent objects that the menu's settings fields hold.
 */
using System;
using UnityEngine;

/// <summary>
/// Levels for the event, victory, cutscene and free-mode tests: the example level plus the objects a test
/// adds, built and loaded as one scene.
/// </summary>
public static class EventsKit
{
    public const string Level = "events";

    /// <summary>
    /// Loads the example level with the HUD text models the game reads and the test's own objects.
    /// </summary>
    public static GameRoot Load(Action addObjects)
    {
        // Nothing is built here; the callback runs when the level loads, so addObjects is called
        // after the example level and the HUD already exist in the scene.
        EngineHost.RegisterLevel(Level, () => { ExampleLevel.Build(); Hud(); addObjects(); });
        EngineHost.LoadLevel(Level);
        // One 0.02-second step lets the loaded objects run their start-up logic before the game
        // root is returned.
        EngineHost.Step(0.02f);
        return GameRoot.Instance;
    }

    private static void Hud()
    {
        var hud = new GameObject("HUD");
        // Both components sit on one object, each registered under the ToString name of a GUI
        // model enum value, so text models exist for the cutscene subtitles and the clock.
        hud.AddComponent<TextControlGUIModelComponent>().registerName = GameGUIModels.CutsceneSubtitles.ToString();
        hud.AddComponent<TextControlGUIModelComponent>().registerName = GameGUIModels.Clock.ToString();
    }

    /// <summary>
    /// A victory condition with inactive objects to switch on at victory and at loss.
    /// </summary>
    public static VictoryConditionComponent Victory()
    {
        var victory = new GameObject("Victory").AddComponent<VictoryConditionComponent>();
        // The won and lost objects start inactive, so a test can tell the outcome by checking
        // which of the two became active.
        victory.activateOnVictory = Inactive("Won");
        victory.activateOnLost = Inactive("Lost");
        return victory;
    }

    public static T SubCondition<T>(VictoryConditionComponent victory) where T : IVictorySubConditionComponent
    {
        var condition = new GameObject(typeof(T).Name).AddComponent<T>();
        condition.transform.parent = victory.transform;
        // Both links are set: the transform puts the sub condition under the victory object in the
        // hierarchy, and the parent field refers to the victory component directly.
        condition.parent = victory;
        return condition;
    }

    public static GameObject Inactive(string name)
    {
        var go = new GameObject(name);
        // Deactivated at once, so the object stays off until something switches it on.
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// A drop object: lands and asks for a character of its type.
    /// </summary>
    public static GameObject Drop(CharacterType type)
    {
        // The prefab name is the character type plus "Drop", for example "BearDrop" for
        // CharacterType.Bear.
        var prefab = EngineHost.CreatePrefab(type + "Drop");
        prefab.AddComponent<GenerateCharacterComponent>().characterType = type;
        return prefab;
    }

    /// <summary>
    /// Whether a point stands over the centre of a walkable cell.
    /// </summary>
    public static bool OnWalkableCell(Vector3 point)
    {
        Cell cell;
        Vector3 centre;
        var root = GameRoot.Instance;
        // The && chain stops early, so the centre is only computed for a cell that exists and is
        // walkable; exact float equality on x and z means a point inside a walkable cell but off
        // its centre returns false.
        return root.TerrainGrid.GetCellAtPoint(point, out cell) && root.MovementGrid.IsWalkable(cell)
            && root.TerrainGrid.GetCellCenterPoint(cell, out centre) && centre.x == point.x && centre.z == point.z;
    }

    public const string MenuLevel = "menuFree";
    public const string LoadingLevel = "LoadingScene";
    public const string FreeLevel = "free";
    public static readonly Vector3 TowerPoint = new Vector3(0.5f, 0f, 0.5f);

    /// <summary>
    /// The free-mode menu with its widgets as the player set them (30 gems, 2 workers, rain, bears drawn by
    /// smell, one wave of sheep, gems and waves to win, losing the workers or a minute to lose), the loading
    /// scene and the island (the example level with the free mode's objects); the menu is loaded.
    /// </summary>
    public static void FreeMode()
    {
        // The three levels are only registered here; the loading scene and the island are built
        // later, when the game loads them by name.
        EngineHost.RegisterLevel(MenuLevel, Menu);
        EngineHost.RegisterLevel(LoadingLevel, () =>
        {
            var loader = new GameObject("Loader").AddComponent<LoadLevelComponent>();
            // The loader acts from Start and takes its level from the
            // SetLevelToLoadFromLevelLoaderComponent, which is handed the loader it feeds.
            loader.sceneLoadMethod = SceneLoadMethod.Start;
            loader.gameObject.AddComponent<SetLevelToLoadFromLevelLoaderComponent>().loadLevelComponent = loader;
        });
        EngineHost.RegisterLevel(FreeLevel, () => { ExampleLevel.Build(); Hud(); Island(); });
        EngineHost.LoadLevel(MenuLevel);
        EngineHost.Step(0.02f);
    }

    private static void Menu()
    {
        // The camera carries the MainCamera tag, which Unity's Camera.main looks up.
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        var start = new GameObject("Start").AddComponent<SimpleButtonComponent>();
        // The collider gives the start button a surface at its position for Kit.Click to hit.
        start.gameObject.AddComponent<BoxCollider>();
        start.transform.position = new Vector3(0f, 0f, 5f);
        var menu = start.gameObject.AddComponent<FreeGameModeDataCreatorComponent>();
        menu.startGameButton = start;
        menu.loadSceneLevel = LoadingLevel;
        menu.gameType = Widget("Survival");
        menu.levelSelection = Widget(FreeLevel);
        menu.workersCount = Widget(2);
        // An assignment chain evaluates Widget once, so all six count fields share one widget
        // instance holding 0.
        menu.guardiansCount = menu.shamansCount = menu.captainsCount = menu.officersCount = menu.superiorsCount = menu.astronautsCount = Widget(0);
        menu.curableZombies = Widget(false);
        menu.gemsCount = Widget(30);
        var events = menu.eventsData;
        // The six event occurrences share one widget holding 0f; rain alone gets its own widget
        // with 0.5f.
        events.zombieEventOccurence = events.tornadoEventOccurence = events.meteorShowerEventOccurence = events.evilPlantsEventOccurence =
            events.earthquakeEventOccurence = events.acidRainEventOccurence = Widget(0f);
        events.rainEventOccurence = Widget(0.5f);
        var stage = menu.stageSettings;
        stage.miningCrystalsCount = Widget(0);
        stage.bioWeedDensity = stage.treesDensity = Widget(0f);
        stage.windSpeedPointA = Widget(0.6f);
        stage.windSpeedPointB = Widget(0.2f);
        menu.animalsAttractionData.predators = new[]
        {
            new FreeGameModeDataCreatorComponent.AnimalsAttractionData.AnimalAttractionData
            {
                characterType = CharacterType.Bear, smellPointA = Widget(0.8f), smellPointB = Widget(0.2f), attractionIntensity = Widget(1f)
            }
        };
        var waves = menu.wavesSettings;
        waves.wavesOnOff = Widget(true);
        waves.count = Widget(1);
        waves.difficulty = Widget(0.5f);
        waves.waveDuration = Widget(1);
        waves.warmupTime = waves.restTime = Widget(0);
        waves.animalsInWaves = new[] { new FreeGameModeDataCreatorComponent.WavesSettings.AnimalInWave { characterType = CharacterType.Sheep, occurence = Widget(true) } };
        var victory = menu.victoryConditionSettings;
        victory.gemsCountEnabled = victory.wavesFinishedEnabled = Widget(true);
        victory.gemsCount = Widget(100);
        victory.timeToEndEnabled = victory.mimsesCountEnabled = victory.biomassCountEnabled = Widget(false);
        victory.timeToEnd = victory.mimsesCount = victory.biomassCount = Widget(0);
        var lose = menu.loseConditionSettings;
        lose.mimsesCountEnabled = lose.timeToEndEnabled = Widget(true);
        lose.timeToEnd = Widget(1);
        lose.mimsesCount = Widget(0);
        lose.shamanDeathEnabled = lose.captainDeathEnabled = lose.superiorDeathEnabled = lose.officerDeathEnabled = lose.astronautDeathEnabled =
            lose.islandOverrunEnabled = Widget(false);
    }

    /// <summary>
    /// The literal's C# type decides the boxed value: Widget(0) stores an int, Widget(0f) a float
    /// and Widget(true) a bool.
    /// </summary>
    public static ISimpleValueComponent Widget(object value)
    {
        var widget = new GameObject("Widget").AddComponent<SimpleValueComponent>();
        widget.Value = value;
        return widget;
    }

    /// <summary>
    /// The free-mode objects of the island: initializer, victory object, waves controller, characters
    /// and their drop objects.
    /// </summary>
    private static void Island()
    {
        Kit.Characters(Kit.Character(CharacterType.MimsWorker, AIType.Worker), Kit.Character(CharacterType.Sheep, AIType.Herd));
        // GameObject.Find returns null when no active object is named GUI, so this line needs the
        // example level to contain one carrying a CharactersDropObjectManagerComponent.
        GameObject.Find("GUI").GetComponent<CharactersDropObjectManagerComponent>().charactersDropObjects = new[] { CharacterDrop(CharacterType.Bear), CharacterDrop(CharacterType.Sheep) };
        var waves = new GameObject("Waves").AddComponent<WavesOfCharactersControllerComponent>();
        waves.charactersInWaveData = new[] { new WavesOfCharactersControllerComponent.CharacterInWaveData { characterType = CharacterType.Sheep, difficulty = 1f, eventType = GameEventType.Predators } };
        waves.dropCellsMask = new Pathfinding.TagMask(1, 1);
        // With zero drop time and zero spawn height, wave animals are spawned without delay at
        // ground level.
        waves.timeToAnimalDrop = 0f;
        waves.spawnHeight = 0f;

        foreach (var name in new[] { SoundName.ConstructionPlace, SoundName.OrderError })
        {
            var sound = new GameObject("Sound").AddComponent<RegisterSoundNameComponent>();
            sound.soundName = name;
            // A clip of 4410 samples, one channel, at 44100 Hz lasts 0.1 seconds; each sound name
            // gets its own registered clip.
            sound.audioClip = AudioClip.Create(name.ToString(), 4410, 1, 44100, false);
        }

        var tower = EngineHost.CreatePrefab("Tower");
        // The first structure may be placed outside the usual range.
        tower.AddComponent<StructurePrebuildDataComponent>().canBePlacedOutsideRange = true;
        var eventSpawner = EngineHost.CreatePrefab("EventSpawner");
        eventSpawner.AddComponent<SpawnGameObjectByCurvesAsGameEventComponent>().spawnAsGameEventType = GameEventType.Rain;
        var smellSpawner = EngineHost.CreatePrefab("SmellSpawner");
        smellSpawner.AddComponent<GenericSmellBasedObjectSpawnComponent>().tagMask = new Pathfinding.TagMask(1, 1);
        // The smell spawner is kept inactive and is only passed to the initializer as a template.
        smellSpawner.SetActive(false);

        var free = new GameObject("FreeMode").AddComponent<FreeGameModeInitializerComponent>();
        free.victoryConditionComponent = Victory();
        free.wavesOfCharactersControllerComponent = waves;
        free.firstStructure = tower;
        free.initialSpawnMimsesPrefab = EngineHost.CreatePrefab("Arrival");
        free.spawnEventPredefinedObject = eventSpawner;
        // The chain gives all seven of these event fields one shared prefab named Event; rain has
        // its own prefab.
        free.spawnZombieEventPrefab = free.spawnTornadoEventPrefab = free.spawnMeteorShowerEventPrefab = free.spawnEvilPlantsEventPrefab =
            free.spawnEarthquakeEventPrefab = free.spawnAcidRainEventPrefab = free.cureZombiesPrefab = EngineHost.CreatePrefab("Event");
        free.spawnRainEventPrefab = EngineHost.CreatePrefab("Rain");
        free.genericSmellBasedObjectSpawnTemplate = smellSpawner;
    }

    private static CharactersDropObjectManagerComponent.CharacterDropObject CharacterDrop(CharacterType type)
    {
        return new CharactersDropObjectManagerComponent.CharacterDropObject { characterType = type, dropObjectPrefab = Drop(type) };
    }

    /// <summary>
    /// Clicks the menu's start button and runs until the island is loaded and waits for the first tower.
    /// </summary>
    public static GameRoot StartFreeMode()
    {
        Kit.Click(GameObject.Find("Start").transform.position);
        // Runs 0.1 seconds of game time after the click, so the game has time to move from the
        // menu to the island.
        EngineHost.Run(0.1f);
        return GameRoot.Instance;
    }
}
