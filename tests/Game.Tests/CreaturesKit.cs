using UnityEngine;

/// <summary>
/// Scenes for the character tests: the example level with a characters creator, and structures
/// characters use, made as a level designer would set them.
/// </summary>
public static class CreaturesKit
{
    /// <summary>
    /// Loads the example level and adds a characters creator for the prefabs.
    /// </summary>
    public static GameRoot Level(params GameObject[] prefabs)
    {
        EngineHost.LoadLevel(ExampleLevel.Name);
        EngineHost.Build(() => Kit.Characters(prefabs));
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
            Sounds(SoundName.GeneratorWork, SoundName.HouseDoor);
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
        EngineHost.Build(() =>
        {
            Kit.Technologies(TechnologyName.TechnologyFarm);
            Sounds(SoundName.ExtractorWork);
        });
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

        var fruit = EngineHost.CreatePrefab("Fruit");
        fruit.AddComponent<SphereCollider>().radius = 0.15f;
        fruit.AddComponent<Rigidbody>();
        var collectible = fruit.AddComponent<CollectibleObjectComponent>();
        collectible.collectibleType = CollectibleType.BioFruit;
        collectible.fruitValue = 10;
        collectible.lifespan = 60f;
        var item = (GameObject)Object.Instantiate(fruit, At(fx, fz) + Vector3.up * 0.15f, Quaternion.identity);
        return item.GetComponent<CollectibleObjectComponent>().CollectibleObject;
    }

    private static void Sounds(params SoundName[] names)
    {
        foreach (var name in names)
        {
            var sound = new GameObject(name.ToString()).AddComponent<RegisterSoundNameComponent>();
            sound.soundName = name;
            sound.audioClip = AudioClip.Create(name.ToString(), 4410, 1, 44100, false);
        }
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
