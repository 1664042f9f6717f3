using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Scenes for the character tests: the example level with a characters creator, characters, special
/// creatures and the structures characters use, made as a level designer would set them.
/// </summary>
public static class CreaturesKit
{
    /// <summary>
    /// Loads the example level and adds a characters creator for the prefabs.
    /// </summary>
    public static GameRoot Level(params GameObject[] prefabs)
    {
        EngineHost.LoadLevel(ExampleLevel.Name);
        EngineHost.Build(() =>
        {
            Kit.Characters(prefabs);
            Kit.Technologies(TechnologyName.TechnologyFarm);
        });
        EngineHost.Step(0.02f);
        return GameRoot.Instance;
    }

    public static GameObject Worker()
    {
        return Kit.Character(CharacterType.MimsWorker, AIType.Worker);
    }

    public static GameObject Bear(int damage = 10)
    {
        var bear = Kit.Character(CharacterType.Bear, AIType.Predator);
        bear.GetComponent<AnimalModelComponent>().attackDamage = damage;
        return bear;
    }

    /// <summary>
    /// A guardian the player can order to attack.
    /// </summary>
    public static GameObject Guardian(int damage, bool autonomous = true)
    {
        var guardian = Kit.Character(CharacterType.MimsGuardian, AIType.Guardian);
        guardian.GetComponent<AnimalModelComponent>().attackDamage = damage;
        guardian.GetComponent<GenericCharacterComponent>().isAutonomous = autonomous;
        guardian.GetComponent<CharacterSelectionAwareComponent>().hasAttackOrder = true;
        return guardian;
    }

    public static GameObject Pest(float speed = 2f)
    {
        var pest = Kit.Character(CharacterType.Buggle, AIType.Pest);
        pest.GetComponent<AnimalModelComponent>().walkSpeed = pest.GetComponent<AnimalModelComponent>().runSpeed = speed;
        return pest;
    }

    /// <summary>
    /// Centre of grid cell (x, z) of the example level.
    /// </summary>
    public static Vector3 At(int x, int z)
    {
        return new Vector3(x - 7.5f, 0f, z - 7.5f);
    }

    /// <summary>
    /// A scene object placing the structure at cell (x, z) when the level wakes.
    /// </summary>
    public static T Place<T>(GameObject prefab, int x, int z) where T : class, IStructure
    {
        EngineHost.Build(() =>
        {
            var spot = new GameObject(prefab.name + "Spot");
            spot.transform.position = At(x, z);
            spot.AddComponent<PlaceStructureComponent>().structurePrefab = prefab;
        });
        return GameRoot.Instance.GridSystem.GetStructureAt(new Cell(x, z)) as T;
    }

    /// <summary>
    /// A house with one room at cell (x, z), powered by a generator fed from a silos of biomass.
    /// </summary>
    public static House PoweredHouse(int x, int z)
    {
        EngineHost.Build(() =>
        {
            Kit.Technologies(TechnologyName.TechnologyElectricity, TechnologyName.TechnologyVitality);
            Kit.Sounds(SoundName.GeneratorWork, SoundName.HouseDoor);
            new GameObject("BioMass").AddComponent<AddBioMassComponent>().bioMass = 100;
        });
        var silos = Structure<SilosStructureGeneratorComponent>("Silos");
        silos.storageSpaceByLevel = new[] { 100 };
        Place<Silos>(silos.gameObject, 0, 0);
        var generator = Structure<GeneratorStructureGeneratorComponent>("Generator");
        generator.notificationPosition = generator.transform;
        generator.generatorWorkSound.soundName = SoundName.GeneratorWork;
        Place<Generator>(generator.gameObject, 0, 2);

        var house = Structure<HouseStructureGeneratorComponent>("House");
        house.GetComponent<StructurePrebuildDataComponent>().unwalkableMask = false;
        house.animationObject = house.gameObject.AddComponent<Animation>();
        house.baseState = Kit.Clip("base", 1f);
        house.doorState = Kit.Clip("door", 1f);
        house.roomStates = new[] { Kit.Clip("room", 1f) };
        house.animationObject.AddClip(house.roomStates[0], "room");
        house.insideArea = Trigger("Inside", house.gameObject);
        house.doorArea = Trigger("Door", house.gameObject);
        house.notificationTransform = house.transform;
        house.doorSound.soundName = SoundName.HouseDoor;
        return Place<House>(house.gameObject, x, z);
    }

    /// <summary>
    /// An extractor at cell (x, z) with a silos for its biomass, and a fruit dropped at cell (fx, fz).
    /// </summary>
    public static ICollectibleObject ExtractorAndFruit(int x, int z, int fx, int fz)
    {
        EngineHost.Build(() => Kit.Sounds(SoundName.ExtractorWork));
        var silos = Structure<SilosStructureGeneratorComponent>("Silos");
        silos.storageSpaceByLevel = new[] { 100 };
        Place<Silos>(silos.gameObject, 0, 0);
        var extractor = Structure<ExtractorStructureGeneratorComponent>("Extractor");
        extractor.extractorWorkSound.soundName = SoundName.ExtractorWork;
        extractor.throwingPoint = extractor.transform;
        var knives = Trigger("Knives", extractor.gameObject);
        var component = knives.gameObject.AddComponent<ExtractorComponent>();
        component.knivesCollider = knives.gameObject;
        component.useCharactersExcetionList = false;
        Place<Extractor>(extractor.gameObject, x, z);
        return Fruit(At(fx, fz));
    }

    /// <summary>
    /// A ripe fruit dropped on the ground at the position.
    /// </summary>
    public static ICollectibleObject Fruit(Vector3 position)
    {
        var fruit = EngineHost.CreatePrefab("Fruit");
        fruit.AddComponent<SphereCollider>().radius = 0.15f;
        fruit.AddComponent<Rigidbody>();
        var collectible = fruit.AddComponent<CollectibleObjectComponent>();
        collectible.collectibleType = CollectibleType.BioFruit;
        collectible.fruitValue = 10;
        collectible.lifespan = 60f;
        var item = (GameObject)Object.Instantiate(fruit, position + Vector3.up * 0.15f, Quaternion.identity);
        return item.GetComponent<CollectibleObjectComponent>().CollectibleObject;
    }

    /// <summary>
    /// The evil plant: a character whose own component and AI replace the generic ones.
    /// </summary>
    public static GameObject EvilPlant()
    {
        var prefab = Kit.Character(CharacterType.CarnivorousPlant, AIType.Neutral);
        var generic = prefab.GetComponent<GenericCharacterComponent>();
        Object.DestroyImmediate(generic);
        var plant = prefab.AddComponent<EvilPlantCharacterComponent>();
        plant.animalModelComponent = generic.animalModelComponent;
        plant.seeker = generic.seeker;
        plant.charactersLayer = generic.charactersLayer;
        plant.bubblesTarget = prefab.transform;
        plant.animalModelComponent.deathGhostPrefab = EngineHost.CreatePrefab("EvilPlantRemains");
        return prefab;
    }

    private const SoundName CreatureSound = SoundName.PlantShot;

    /// <summary>
    /// The evil worm; its model carries the animation.
    /// </summary>
    public static EvilWormComponent Worm(Vector3 position)
    {
        return Creature<EvilWormComponent>("EvilWorm", position, worm => worm.evilEarthwormModel.gameObject.AddComponent<Animation>());
    }

    /// <summary>
    /// A special creature placed in the level: every reference its designer sets (clips, model,
    /// renderer, sockets, sensing regions) and one body segment that takes its damage.
    /// </summary>
    public static T Creature<T>(string name, Vector3 position, Action<T> design = null) where T : MonoBehaviour
    {
        T creature = null;
        EngineHost.Build(() =>
        {
            Kit.Sounds(CreatureSound);
            creature = Rig(new GameObject(name).AddComponent<T>());
            creature.transform.position = position;
            typeof(T).GetField("deathPrefab").SetValue(creature, EngineHost.CreatePrefab(name + "Remains"));
            var segmentPrefab = Kit.Character(CharacterType.undefined, AIType.Neutral);
            segmentPrefab.GetComponent<GenericCharacterComponent>().isAutonomous = false;
            var segment = (GameObject)Object.Instantiate(segmentPrefab, position, Quaternion.identity);
            segment.transform.parent = creature.transform;
            foreach (var field in typeof(T).GetFields().Where(f => f.FieldType == typeof(GenericCharacterComponent)))
            {
                field.SetValue(creature, segment.GetComponent<GenericCharacterComponent>());
            }
            design?.Invoke(creature);
        });
        return creature;
    }

    /// <summary>
    /// Sets the component's empty references a designer fills: clips, materials, sockets, the
    /// animation, the renderer and event sources, each on a child named after its field.
    /// </summary>
    private static T Rig<T>(T component) where T : Component
    {
        foreach (var field in component.GetType().GetFields())
        {
            var type = field.FieldType;
            var current = field.GetValue(component);
            if (current is SoundInfoData sound && sound.soundName == SoundName._none)
            {
                sound.soundName = CreatureSound;
            }
            if (current is CharacterPredicatesCollection targets)
            {
                targets.predicates = new[] { new CharacterPredicate { aiTypes = new[] { AIType.Worker } } };
            }
            if (current != null && !current.Equals(null))
            {
                continue;
            }
            Object value = null;
            if (type == typeof(AnimationClip))
            {
                value = Kit.Clip(field.Name, 1f);
            }
            else if (type == typeof(Material))
            {
                value = new Material((Shader)null);
            }
            else if (type == typeof(Transform))
            {
                value = Child(field.Name, component.gameObject).transform;
            }
            else if (type == typeof(Animation) || type == typeof(Renderer))
            {
                value = component.gameObject.AddComponent(type == typeof(Renderer) ? typeof(MeshRenderer) : type);
            }
            else if (type.Name.Contains("Event") || type == typeof(LookAtCharactersInTriggerComponent))
            {
                var child = Child(field.Name, component.gameObject);
                if (type.Name.Contains("Event"))
                {
                    child.AddComponent<BoxCollider>().isTrigger = type == typeof(TriggerEventsComponent);
                }
                value = Rig(child.AddComponent(type));
            }
            if (value != null)
            {
                field.SetValue(component, value);
            }
        }
        return component;
    }

    private static GameObject Child(string name, GameObject parent)
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.transform.localPosition = Vector3.zero;
        return child;
    }

    private static T Structure<T>(string name) where T : Component
    {
        var prefab = EngineHost.CreatePrefab(name);
        prefab.AddComponent<StructurePrebuildDataComponent>();
        return prefab.AddComponent<T>();
    }

    private static Transform Trigger(string name, GameObject parent)
    {
        var area = new GameObject(name);
        area.transform.parent = parent.transform;
        var box = area.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(0.8f, 1f, 0.8f);
        box.center = new Vector3(0f, 0.5f, 0f);
        return area.transform;
    }
}
