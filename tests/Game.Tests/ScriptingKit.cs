using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Scene pieces the level-scripting and forces tests add to the example level, set as a level
/// designer would set them.
/// </summary>
public static class ScriptingKit
{
    /// <summary>
    /// A box trigger area with its TriggerEventsComponent.
    /// </summary>
    public static TriggerEventsComponent Area(string name, Vector3 center, Vector3 size)
    {
        var area = new GameObject(name);
        area.transform.position = center;
        var box = area.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = size;
        return area.AddComponent<TriggerEventsComponent>();
    }

    /// <summary>
    /// The example level with a worker prefab (the plain one unless given); build adds the test's
    /// scene objects.
    /// </summary>
    public static void Level(Action build, GameObject worker = null)
    {
        EngineHost.LoadLevel(ExampleLevel.Name);
        EngineHost.Build(() =>
        {
            Kit.Characters(worker ?? Kit.Character(CharacterType.MimsWorker, AIType.Worker));
            build();
        });
        EngineHost.Step(0.02f);
    }

    /// <summary>
    /// The player's order to walk somewhere, run until the character stands there (or 15 s pass).
    /// </summary>
    public static void Walk(ICharacter character, Vector3 destination)
    {
        character.AgentAI.Behavior = new GoToBehavior(character.AgentAI, new Vector3Wrapper(destination), false, true);
        for (int i = 0; i < 750 && !character.CharacterModel.IsDead && Flat(character.Position - destination).magnitude > 0.2f; i++)
        {
            EngineHost.Step(0.02f);
        }
    }

    public static Vector3 Flat(Vector3 v)
    {
        return new Vector3(v.x, 0f, v.z);
    }

    /// <summary>
    /// A small ball with a body.
    /// </summary>
    public static Rigidbody Crate(string name, Vector3 position)
    {
        var crate = new GameObject(name);
        crate.transform.position = position;
        crate.AddComponent<SphereCollider>().radius = 0.25f;
        return crate.AddComponent<Rigidbody>();
    }

    /// <summary>
    /// A 1x1 silo structure prefab with its prebuild data.
    /// </summary>
    public static GameObject Silo(string name)
    {
        var prefab = EngineHost.CreatePrefab(name);
        prefab.AddComponent<BoxCollider>();
        prefab.AddComponent<StructurePrebuildDataComponent>();
        prefab.AddComponent<SilosStructureGeneratorComponent>();
        return prefab;
    }

    /// <summary>
    /// A scene object that places the structure on the cell when the level wakes.
    /// </summary>
    public static void Place(GameObject prefab, int x, int z)
    {
        var spot = new GameObject(prefab.name + "Spot").AddComponent<PlaceStructureComponent>();
        spot.transform.position = new Vector3(x - 7.5f, 0f, z - 7.5f);
        spot.structurePrefab = prefab;
    }

    public static int Structures(GameObject prefab)
    {
        return GameRoot.Instance.StructuresCollection.GetAllPlayerStructures().Count(s => s.PrebuildData.Prefab == prefab);
    }

    public static GameObject Inactive(string name)
    {
        var inactive = new GameObject(name);
        inactive.SetActive(false);
        return inactive;
    }

    /// <summary>
    /// How many copies of the prefab the scene holds.
    /// </summary>
    public static int Count(string prefabName)
    {
        return UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name == prefabName + "(Clone)");
    }

    public static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
    {
        Xunit.Assert.True((expected - actual).magnitude <= tolerance, "expected " + expected + ", got " + actual);
    }

    public static int Gems
    {
        get { return GameRoot.Instance.ResourcesManager.GemsStorageManager.CurrentAmmount.Value; }
    }
}
