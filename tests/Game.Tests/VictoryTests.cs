/*
 * Tests drive a level's victory condition to an end. Each test adds sub-conditions to the
 * VictoryConditionComponent made through EventsKit.Load. It then changes gems, biomass,
 * characters, objects, messages or time, and checks the states recorded from GameEndedMessage.
 * Load keeps the component in a field so assertions can read its activated objects and text, and
 * every recorded state lands in the ended list.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Victory and defeat.
/// </summary>
public class VictoryTests : GameTest
{
    /// <summary>
    /// xUnit builds a new instance for each test, so the list starts empty every time.
    /// </summary>
    private readonly List<ObjectiveState> ended = new List<ObjectiveState>();

    private VictoryConditionComponent victory;

    private GameRoot Load(System.Action<VictoryConditionComponent> addSubConditions)
    {
        var root = EventsKit.Load(() => addSubConditions(victory = EventsKit.Victory()));
        // Added after loading, so only ends that happen after Load returns are recorded.
        Messenger.AddListener<GameEndedMessage>(MessangerMessage.GameEnded, m => ended.Add(m.VictoryConditionState));
        return root;
    }

    [Fact]
    public void ReachingTheGemsTargetEndsTheGameWithVictory()
    {
        var root = Load(v => EventsKit.SubCondition<GemsCountVictorySubConditionComponent>(v).targetGems = 10);
        EngineHost.Step(0.02f);
        Assert.Empty(ended);

        root.ResourcesManager.GemsStorageManager.Add(10);
        EngineHost.Step(0.02f);
        // Dropping back to 5 gems after the win must not add a second entry, so the list holds
        // exactly one Victory.
        root.ResourcesManager.GemsStorageManager.Sub(5);
        EngineHost.Step(0.02f);

        Assert.Equal(new[] { ObjectiveState.Victory }, ended);
        Assert.True(victory.activateOnVictory.activeSelf);
        Assert.False(victory.activateOnLost.activeSelf);
        Assert.Same(victory, root.VictoryConditionsManager.VictoryCondition.Value);
    }

    [Fact]
    public void EveryPrimaryObjectiveMustBeWonAndSecondaryOnesDoNotCount()
    {
        var root = Load(v =>
        {
            EventsKit.SubCondition<GemsCountVictorySubConditionComponent>(v).targetGems = 10;
            EventsKit.SubCondition<NamedConditionCompletedVictorySubConditionComponent>(v).conditionName = "Bridge";
            // The failed secondary objective sits beside two primary ones. Reaching 10 gems alone
            // is not enough, because the Bridge condition is still open.
            var secondary = EventsKit.SubCondition<DummyVictorySubConditionComponent>(v);
            secondary.objectiveState = ObjectiveState.Failed;
            secondary.isObjectiveSecondary = true;
        });
        root.ResourcesManager.GemsStorageManager.Add(10);
        EngineHost.Step(0.02f);
        Assert.Empty(ended);

        // No step follows the broadcast, so the game ends while the message is being handled.
        Messenger.Broadcast(MessangerMessage.NamedConditionCompleted, new NamedConditionMessage("Bridge"));

        Assert.Equal(new[] { ObjectiveState.Victory }, ended);
        // The text is checked after the win and still holds the waiting line for the named
        // condition.
        Assert.Contains("Waiting for named condition with name Bridge", victory.Text.Value);
    }

    [Fact]
    public void ATimeEndedLossConditionFailsTheGameWhenItsClockRunsOut()
    {
        var root = Load(v =>
        {
            EventsKit.SubCondition<GemsCountVictorySubConditionComponent>(v).targetGems = 10;
            var time = EventsKit.SubCondition<TimeEndedVictorySubConditionComponent>(v);
            time.seconds = 2;
            time.signalConditionAs = ObjectiveState.Failed;
            time.signalOnce = true;
        });
        var clock = root.GUIModelsManager.GetModel(GameGUIModels.Clock).GetBinding<TextBinding>();
        // At 1.5 of the 2 seconds the clock reads 0:0:1, and the unmet gem target has not ended
        // the game.
        EngineHost.Run(1.5f);
        Assert.Empty(ended);
        Assert.Equal("0:0:1", clock.Text);

        // After 3.1 seconds in all, the time condition signals Failed once. This ends the game as
        // lost, and the clock reads 0:0:0.
        EngineHost.Run(1.6f);

        Assert.Equal(new[] { ObjectiveState.Failed }, ended);
        Assert.True(victory.activateOnLost.activeSelf);
        Assert.Equal("0:0:0", clock.Text);
    }

    [Fact]
    public void LeavingALevelBeforeItsClockEndsDoesNotWinIt()
    {
        var root = Load(v =>
        {
            EventsKit.SubCondition<TimeEndedVictorySubConditionComponent>(v).seconds = 20;
            EventsKit.SubCondition<GemsCountVictorySubConditionComponent>(v).targetGems = 5;
        });
        // The gem target is met at once, so only the 20-second clock stands between the level and
        // victory.
        root.ResourcesManager.GemsStorageManager.Add(5);
        EngineHost.Run(1f);
        Assert.Empty(ended);

        // Loading the level again after 1 second must not report an end while the old level goes
        // away.
        LevelLoader.LoadLevel(ExampleLevel.Name);
        EngineHost.Step(0.02f);

        Assert.Empty(ended);
    }

    [Fact]
    public void ObjectivesShownAtLevelStartHoldTheObjectivesText()
    {
        var root = Load(v =>
        {
            EventsKit.SubCondition<GemsCountVictorySubConditionComponent>(v).targetGems = 25;
            new GameObject("ShowObjectives").AddComponent<ShowObjectivesInfoWindowComponent>();
        });
        EngineHost.Step(0.02f);

        // At level start the objectives window takes over user control, and its text shows 0 gems
        // of the target of 25.
        Assert.IsType<ObjectivesWindowUserControlState>(root.UserControlState);
        var window = Object.FindObjectOfType<ObjectivesWindowManagerComponent>().objectivesWindow;
        Assert.Contains("0 from 25", (string)window.fullText.GetValue() + window.partialText.GetValue());
    }

    [Fact]
    public void EachSubConditionFollowsItsOwnSource()
    {
        GameObject door = null;
        var root = Load(v =>
        {
            Kit.Characters(Kit.Character(CharacterType.MimsWorker, AIType.Worker));
            EventsKit.SubCondition<BioMassCountVictorySubConditionComponent>(v).targetBioMass = 10;
            EventsKit.SubCondition<CharactersCountVictorySubConditionComponent>(v).targetCharacters.predicates =
                new[] { new CharacterPredicate { characterTypes = new[] { CharacterType.MimsWorker } } };
            door = EventsKit.Inactive("Door");
            EventsKit.SubCondition<GameObjectsActiveObserverVictorySubConditionComponent>(v).observedObjects = new[] { door };
        });
        // 10 storage space is added alongside the 10 biomass, and one MimsWorker is spawned to
        // meet the character predicate.
        root.ResourcesManager.BioMassStorageManager.AddStorageSpace(10);
        root.ResourcesManager.BioMassStorageManager.Add(10);
        Kit.Spawn(CharacterType.MimsWorker, Vector3.zero);
        EngineHost.Step(0.02f);
        // The door is still inactive and is the one open sub-condition, so activating it is what
        // ends the game with victory.
        Assert.Empty(ended);

        door.SetActive(true);
        EngineHost.Step(0.02f);

        Assert.Equal(new[] { ObjectiveState.Victory }, ended);
    }
}
