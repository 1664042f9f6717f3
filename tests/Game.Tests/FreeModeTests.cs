/*
 * Free game mode is tested end to end. EventsKit.FreeMode prepares the mode, and any edits to the
 * FreeGameModeDataCreatorComponent's settings are made before EventsKit.StartFreeMode. Each test
 * then checks the GameRoot that call returns, after clicks and after EngineHost.Run advances time.
 * The first tower placed at EventsKit.TowerPoint moves the game out of its free-mode start control
 * state. One test builds a CharactersWave directly to check UpdateWave without a scene.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The free game mode, from the menu's start button to the first tower.
/// </summary>
public class FreeModeTests : GameTest
{
    [Fact]
    public void PlacingTheFirstTowerGivesTheIslandItsStart()
    {
        EventsKit.FreeMode();
        var root = EventsKit.StartFreeMode();
        Assert.Equal(EventsKit.FreeLevel, Application.loadedLevelName);
        // Single throws on none or several, so the loader arguments must hold exactly one
        // FreeGameModeData. Its 30 gems are the same 30 later asserted in the gems storage after
        // the tower is placed.
        Assert.Equal(30, LevelLoader.Arguments.OfType<FreeGameModeData>().Single().GemsCount);
        Assert.IsType<FreeGameModeStartUserControlState>(root.UserControlState);
        Assert.Equal("Tower", root.StructureSelector.CurrentStructure.name);

        // A click off the tower point must place nothing, so the structures collection stays empty
        // until the click on TowerPoint.
        Kit.Click(new Vector3(4f, 3f, 4f));
        Assert.Empty(root.StructuresCollection.GetStructuresCollection());
        Kit.Click(EventsKit.TowerPoint);

        Assert.Equal(EventsKit.TowerPoint, root.StructuresCollection.GetStructuresCollection().Single().GameObject.transform.position);
        Assert.IsType<DefaultUserControlState>(root.UserControlState);
        Assert.Equal(30, root.ResourcesManager.GemsStorageManager.CurrentAmmount.Value);
        Assert.Equal(2, root.ObjectsManager.CharactersManager.GetCharacters(c => c.CharacterType == CharacterType.MimsWorker).Count);
        Assert.Equal(1f, root.EnvironmentManager.MinWindSpeed, 3);
        Assert.Equal(3f, root.EnvironmentManager.MaxWindSpeed, 3);
        var bears = GameObject.Find("_AnimalsDrop").GetComponentInChildren<GenericSmellBasedObjectSpawnComponent>();
        Assert.Equal(100f, bears.minSmell, 3);
        Assert.Equal("BearDrop", bears.objectPrefab.name);
        Assert.Equal(GameEventType.Rain, GameObject.Find("_EventsSpawning").GetComponentInChildren<SpawnGameObjectByCurvesAsGameEventComponent>().spawnAsGameEventType);
        // Children keeps transform order, so these arrays check the order of the sub-conditions as
        // well as their names.
        Assert.Equal(new[] { "GemsCountVictorySubCondition", "WavesFinishedVictorySubCondition", "CharactersCountVictorySubCondition" }, Children("SubConditionsVictory"));
        Assert.Equal(new[] { "CharactersCountVictorySubCondition", "TimeEndedVictorySubCondition" }, Children("SubConditionsLose"));
    }

    [Fact]
    public void AFreeGameWithALoseTimeIsWonByReachingItsGems()
    {
        EventsKit.FreeMode();
        // The goal becomes 60 gems against the 30 asserted at start, and waves are switched off
        // before the mode starts.
        var settings = Object.FindObjectOfType<FreeGameModeDataCreatorComponent>().victoryConditionSettings;
        settings.gemsCount.SetValue(60);
        settings.wavesFinishedEnabled = EventsKit.Widget(false);
        var root = EventsKit.StartFreeMode();
        var ended = new System.Collections.Generic.List<ObjectiveState>();
        // Each GameEnded broadcast adds its state, so comparing with a one-element array below
        // also proves the game ended exactly once.
        Messenger.AddListener<GameEndedMessage>(MessangerMessage.GameEnded, m => ended.Add(m.VictoryConditionState));
        Kit.Click(EventsKit.TowerPoint);
        EngineHost.Run(1f);
        Assert.Empty(ended);

        // 30 + 30 reaches the 60-gem goal; the second of play before this produced no end.
        root.ResourcesManager.GemsStorageManager.Add(30);
        EngineHost.Run(0.1f);

        Assert.Equal(new[] { ObjectiveState.Victory }, ended);
    }

    /// <summary>
    /// Names of the direct children of the first object found with the name, in their transform
    /// order.
    /// </summary>
    private static string[] Children(string name)
    {
        return GameObject.Find(name).transform.Cast<Transform>().Select(t => t.name).ToArray();
    }

    [Fact]
    public void AWaveWithoutWarmupDropsCharactersUpToItsDifficultyAndCountsAsDropped()
    {
        EventsKit.FreeMode();
        var root = EventsKit.StartFreeMode();
        Kit.Click(EventsKit.TowerPoint);
        var waves = Object.FindObjectOfType<WavesOfCharactersControllerComponent>();

        // After 1.5 s of play, one wave must have dropped two sheep, and each generator must stand
        // on a walkable cell. The victory text must report one of one waves.
        EngineHost.Run(1.5f);

        Assert.Equal(1, waves.WavesDropped);
        var drops = Object.FindObjectsOfType<GenerateCharacterComponent>();
        Assert.Equal(2, drops.Length);
        Assert.All(drops, d => Assert.True(EventsKit.OnWalkableCell(d.transform.position)));
        Assert.Equal(2, root.ObjectsManager.CharactersManager.GetCharacters(c => c.CharacterType == CharacterType.Sheep).Count);
        Assert.Contains("Waves 1 from 1.", Object.FindObjectOfType<VictoryConditionComponent>().Text.Value);
    }

    [Fact]
    public void AWaveStepLongerThanItsDurationDropsOnlyItsRemainingCharacters()
    {
        // A one-sheep wave tested without a scene: a single 5-second update must return two
        // characters and end the wave.
        var sheep = new WavesOfCharactersControllerComponent.CharacterInWaveData { characterType = CharacterType.Sheep, difficulty = 1f };
        var wave = new WavesOfCharactersControllerComponent.CharactersWave(new[] { sheep }, 2f, 2f);

        Assert.Equal(2, wave.UpdateWave(5f).Length);
        Assert.True(wave.WaveEnded);
    }

    [Fact]
    public void AWaveWithNoMatchingCharactersStillCountsAsDropped()
    {
        EventsKit.FreeMode();
        // The first wave entry becomes a Bear before the mode starts; the wave must still count as
        // dropped after 1.5 s.
        Object.FindObjectOfType<FreeGameModeDataCreatorComponent>().wavesSettings.animalsInWaves[0].characterType = CharacterType.Bear;
        EventsKit.StartFreeMode();
        Kit.Click(EventsKit.TowerPoint);
        var waves = Object.FindObjectOfType<WavesOfCharactersControllerComponent>();

        EngineHost.Run(1.5f);

        Assert.Equal(1, waves.WavesDropped);
    }
}
