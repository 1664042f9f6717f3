using System.Linq;
using UnityEngine;
using Xunit;
using static ScriptingKit;

/// <summary>
/// J31 level scripting: triggers and activations, spawners, changers, destroyers, links and the
/// Set* components, each driven by the engine in a level.
/// </summary>
public class ScriptingTests : GameTest
{
    [Fact]
    public void AreaSwitchesObjectsAKilledCharacterSpawnsGemsAreAddedAndAnEmptyNestGoes()
    {
        GameObject lamp = null, nest = null, grave = EngineHost.CreatePrefab("Grave");
        Level(() =>
        {
            lamp = new GameObject("Lamp");
            var activate = new GameObject("Activation").AddComponent<ActivateWhenCharactersInAreaComponent>();
            activate.trigger = Area("Area", new Vector3(3f, 0.5f, 0f), new Vector3(2f, 1f, 2f));
            activate.objectsToSet = new[] { lamp };
            new GameObject("Boundary").AddComponent<GameBoundaryComponent>().gameObject.AddComponent<BoxCollider>().isTrigger = true;
            GameObject.Find("Boundary").transform.position = new Vector3(-6f, 0.5f, -6f);
            new GameObject("Undertaker").AddComponent<SpawnOnCharacterKilledComponent>().prefab = grave;
            new GameObject("Gift").AddComponent<AddGemsComponent>().gemsCount = 5;
            nest = new GameObject("Nest");
            new GameObject("Egg1").transform.parent = nest.transform;
            new GameObject("Egg2").transform.parent = nest.transform;
            nest.AddComponent<DestroyWhenNoChildrensComponent>();
        });
        Assert.False(lamp.activeSelf);
        Assert.Equal(5, Gems);

        var worker = Kit.Spawn(CharacterType.MimsWorker, new Vector3(-0.5f, 0f, 0.5f));
        Walk(worker, new Vector3(2.5f, 0f, 0.5f));
        Assert.True(lamp.activeSelf);
        Walk(worker, new Vector3(-2.5f, 0f, -2.5f));
        Assert.False(lamp.activeSelf);

        Walk(worker, new Vector3(-5.5f, 0f, -5.5f));
        Assert.True(worker.CharacterModel.IsDead);
        var spawned = Object.FindObjectsOfType<Transform>().Single(t => t.name == "Grave(Clone)");
        Assert.True(Flat(spawned.position - worker.Position).magnitude < 0.1f);

        Object.Destroy(nest.transform.GetChild(0).gameObject);
        EngineHost.Step(0.02f);
        Assert.False(nest == null);
        Object.Destroy(nest.transform.GetChild(0).gameObject);
        EngineHost.Run(0.06f);
        Assert.True(nest == null);
    }

    [Fact]
    public void StructuresDestroyedInABoxSpawnAtTheirCellsAndActivateTheirWatchers()
    {
        GameObject silo = Silo("Silo"), shrine = Silo("Shrine"), alarm = null;
        Level(() =>
        {
            Place(silo, 2, 2);
            Place(silo, 3, 2);
            Place(shrine, 4, 2);
            alarm = new GameObject("Alarm");
            alarm.SetActive(false);
            var watch = new GameObject("Watch").AddComponent<ActivateWhenStructureDestroyedComponent>();
            watch.cellX = watch.cellZ = 2;
            watch.activateObjects.objects = new[] { alarm };
            var ruins = new GameObject("Ruins").AddComponent<SpawnOnStructuresDestroyedComponent>();
            ruins.structuresPrefab = new[] { silo };
            ruins.prefab = EngineHost.CreatePrefab("Ruin");
            ruins.count = 5;
        });
        EngineHost.Step(0.02f);
        EngineHost.Build(() =>
        {
            var wreck = new GameObject("Wreck").AddComponent<DestroyStructuresInBoundsComponent>();
            wreck.transform.position = new Vector3(-4.5f, 0f, -5.5f);
            wreck.boundsSize = new Vector3(3f, 1f, 1f);
            wreck.specifiedPrefabs = new[] { shrine };
        });
        EngineHost.Run(0.04f);

        Assert.Equal(0, Structures(silo));
        Assert.Equal(1, Structures(shrine));
        Assert.True(alarm.activeSelf);
        var spots = Object.FindObjectsOfType<Transform>().Where(t => t.name == "Ruin(Clone)").Select(t => t.position.x).OrderBy(x => x);
        Assert.Equal(new[] { -5.5f, -4.5f }, spots);
    }
}
