/*
 * Checks that event components placed in an EventsKit.Load setup become entries in the root's
 * GameEventsManager. Each test then advances simulated time with EngineHost.Run and asserts what
 * the events spawned and when. The tests cover a single timed spawner, smell thresholds gating
 * drops, and curve-driven batches.
 */
using System.Linq;
using Pathfinding;
using UnityEngine;
using Xunit;

/// <summary>
/// Smell, game events and their spawners.
/// </summary>
public class EventTests : GameTest
{
    /// <summary>
    /// With timeToActivate = 1 s, nothing exists at 0.9 s. By 1.1 s one clone stands at the
    /// spawner's (1, 0, 2) and the event has left the manager.
    /// </summary>
    [Fact]
    public void ASpawnerEventActivatesAfterItsTimeAndLeavesTheManager()
    {
        var meteor = EngineHost.CreatePrefab("Meteor");
        var root = EventsKit.Load(() =>
        {
            var spawner = new GameObject("MeteorSpawner").AddComponent<SpawnGameObjectAsGameEventComponent>();
            spawner.transform.position = new Vector3(1f, 0f, 2f);
            spawner.spawnAsgameEventType = GameEventType.MeteorShower;
            spawner.prefab = meteor;
            spawner.timeToActivate = 1f;
        });

        var gameEvent = Assert.Single(root.GameEventsManager);
        Assert.Equal(GameEventType.MeteorShower, gameEvent.EventType);
        // The spawner object is already gone right after loading, so the registered event has to
        // carry the prefab and position itself.
        Assert.Null(GameObject.Find("MeteorSpawner"));
        EngineHost.Run(0.9f);
        Assert.Null(GameObject.Find("Meteor(Clone)"));
        EngineHost.Run(0.2f);

        Assert.Equal(new Vector3(1f, 0f, 2f), GameObject.Find("Meteor(Clone)").transform.position);
        Assert.Empty(root.GameEventsManager);
    }

    [Fact]
    public void SmellInRangeDropsObjectsAndCharactersOnWalkableCells()
    {
        // Smell is 50 animal and 5 fruit. The bear object spawner counts animal smell only, and 50
        // ≥ 40 passes. SpiderDrop needs 60, so it never drops. The character drop counts both
        // smells, and 50 + 5 = 55 just reaches minSmell 55.
        var bearDrop = EventsKit.Drop(CharacterType.Bear);
        var spiderDrop = EventsKit.Drop(CharacterType.Bear);
        var root = EventsKit.Load(() =>
        {
            Kit.Characters(Kit.Character(CharacterType.Bear, AIType.Predator));
            var smell = new GameObject("Carcass").AddComponent<SmellComponent>();
            smell.animalSmell = 50;
            smell.fruitSmell = 5;
            ObjectSpawner(bearDrop, 40f);
            ObjectSpawner(spiderDrop, 60f).name = "SpiderDrop";
            var drop = new GameObject("BearAttraction").AddComponent<GenericSmellBasedDropComponent>();
            drop.characterType = CharacterType.Bear;
            drop.gameEventType = GameEventType.Predators;
            drop.animalSmell = drop.fruitSmell = true;
            drop.minSmell = 55f;
            drop.initialPropability = 1f;
            drop.refreshInterval = 0.1f;
            drop.minTimeToEvent = drop.maxTimeToEvent = 0.5f;
            drop.tagMask = new TagMask(1, 1);
        });
        // 0.12 s covers one 0.1 s refresh, enough for smell values and events to be registered.
        EngineHost.Run(0.12f);
        Assert.Equal(50f, root.SmellManager.AnimalsSmell.Value);
        Assert.Equal(5f, root.SmellManager.FruitsSmell.Value);
        Assert.Single(root.GameEventsManager.OfType<CreateGameObjectAtRandomCellGameEvent>());
        Assert.NotEmpty(root.GameEventsManager.OfType<CreateCharacterGameEvent>());

        // The fixed 0.5 s delay (min equals max) has now elapsed.
        EngineHost.Run(0.6f);

        var dropped = GameObject.Find("BearDrop(Clone)").transform.position;
        Assert.True(EventsKit.OnWalkableCell(dropped) && dropped.y == 1f);
        var bears = root.ObjectsManager.CharactersManager.GetCharacters(c => c.CharacterType == CharacterType.Bear);
        Assert.True(bears.Count >= 2);
        Assert.Null(GameObject.Find("SpiderDrop(Clone)"));
    }

    /// <summary>
    /// Builds an animal-smell-only object spawner with threshold minSmell, a fixed 0.5 s delay and
    /// spawn height 1, the height checked above.
    /// </summary>
    private static GenericSmellBasedObjectSpawnComponent ObjectSpawner(GameObject prefab, float minSmell)
    {
        var spawner = new GameObject(prefab.name + "Attraction").AddComponent<GenericSmellBasedObjectSpawnComponent>();
        spawner.objectPrefab = prefab;
        spawner.gameEventType = GameEventType.Predators;
        spawner.animalSmell = true;
        spawner.minSmell = minSmell;
        spawner.firstDropASAP = true;
        spawner.propabilityPerSmell = 0f;
        spawner.refreshInterval = 0.1f;
        spawner.spawnHeight = 1f;
        spawner.minTimeToEvent = spawner.maxTimeToEvent = 0.5f;
        spawner.tagMask = new TagMask(1, 1);
        return spawner;
    }

    /// <summary>
    /// Flat curves give a 1 s interval and a count of 2, and zero deviation makes the timing exact.
    /// The event exists by 1.1 s. By 1.6 s exactly two clones sit at the spawner's position.
    /// </summary>
    [Fact]
    public void CurveSpawnerSchedulesBatchesByItsCurves()
    {
        var rain = EngineHost.CreatePrefab("Rain");
        var root = EventsKit.Load(() =>
        {
            var spawner = new GameObject("RainSpawner").AddComponent<SpawnGameObjectByCurvesAsGameEventComponent>();
            spawner.spawnAsGameEventType = GameEventType.Rain;
            spawner.prefab = rain;
            spawner.prewarmTime = 1.5f;
            spawner.intervalDeviation = 0f;
            spawner.spawnIntervalTime = AnimationCurve.Linear(0f, 1f, 10f, 1f);
            spawner.spawnCount = AnimationCurve.Linear(0f, 2f, 10f, 2f);
            spawner.timeToActivate = 0.5f;
            spawner.transform.position = new Vector3(2f, 0f, 2f);
        });

        EngineHost.Run(1.1f);
        var gameEvent = Assert.Single(root.GameEventsManager);
        Assert.Equal(GameEventType.Rain, gameEvent.EventType);
        EngineHost.Run(0.5f);

        Assert.Equal(2, Object.FindObjectsOfType<Transform>().Count(t => t.name == "Rain(Clone)" && t.position == new Vector3(2f, 0f, 2f)));
    }
}
