/*
 * Builds structure and collectible prefabs as a level designer would set them up, and places them
 * through the PlaceStructureComponent path a level runs at its start. Each structure prefab gets
 * prebuild data and one generator component from Prefab, child transforms from Child for points,
 * triggers and notifications, and its sound names. Place then builds a placer at a cell centre
 * given by At and reads the resulting structure back from the grid. Collectible and Drop make and
 * spawn the resource items that workers carry.
 */
using System;
using UnityEngine;

/// <summary>
/// Economy prefabs (extractor, silos, fruit, gem, generator, tower) set as a level designer would, and
/// their placing through the game's level-start path.
/// </summary>
public static class EconomyKit
{
    /// <summary>
    /// Centre of grid cell (x, z) of the example level.
    /// </summary>
    public static Vector3 At(int x, int z)
    {
        // Cells are one unit wide and the world origin is a cell corner: cell (7, 7) is centred at
        // (-0.5, 0, -0.5) and cell (4, 10) at (-3.5, 0, 2.5).
        return new Vector3(x - 7.5f, 0f, z - 7.5f);
    }

    /// <summary>
    /// A structure prefab with prebuild data and its generator component.
    /// </summary>
    public static T Prefab<T>(string name) where T : Component
    {
        // Each generator made here sits next to a StructurePrebuildDataComponent on the same
        // prefab object.
        var prefab = EngineHost.CreatePrefab(name);
        prefab.AddComponent<StructurePrebuildDataComponent>();
        return prefab.AddComponent<T>();
    }

    /// <summary>
    /// Parents a new object to the prefab at localPosition; the generators use these for points
    /// they read and for trigger holders.
    /// </summary>
    public static Transform Child(string name, GameObject parent, Vector3 localPosition)
    {
        var child = new GameObject(name).transform;
        child.parent = parent.transform;
        child.localPosition = localPosition;
        return child;
    }

    /// <summary>
    /// Places the prefab at cell (x, z) with a PlaceStructureComponent, as a level does at its start.
    /// </summary>
    public static T Place<T>(GameObject prefab, int x, int z) where T : class, IStructure
    {
        // The placer is built inside EngineHost.Build, and the grid is read only afterwards; the
        // lookup uses as, so it returns null when the cell holds no structure or one that is not a
        // T.
        EngineHost.Build(() =>
        {
            var placer = new GameObject("Place " + prefab.name);
            placer.transform.position = At(x, z);
            placer.AddComponent<PlaceStructureComponent>().structurePrefab = prefab;
        });
        return GameRoot.Instance.GridSystem.GetStructureAt(new Cell(x, z)) as T;
    }

    public static GameObject Extractor()
    {
        var generator = Prefab<ExtractorStructureGeneratorComponent>("Extractor");
        var prefab = generator.gameObject;
        generator.extractorWorkSound.soundName = SoundName.ExtractorWork;
        // Thrown products leave from one unit above the base.
        generator.throwingPoint = Child("ThrowingPoint", prefab, new Vector3(0f, 1f, 0f));
        var knives = Child("Knives", prefab, new Vector3(0f, 0.5f, 0f)).gameObject;
        // The knives are a 1 × 1 × 1 trigger half a unit up, and the same object is also the
        // ExtractorComponent's knivesCollider.
        var trigger = knives.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        trigger.size = new Vector3(1f, 1f, 1f);
        var extractor = knives.AddComponent<ExtractorComponent>();
        extractor.knivesCollider = knives;
        extractor.useCharactersExcetionList = false;
        return prefab;
    }

    public static GameObject RocksCollector()
    {
        var generator = Prefab<CollectibleObjectsCollectorStructureGeneratorComponent>("RocksCollector");
        var prefab = generator.gameObject;
        generator.throwingPoint = Child("ThrowingPoint", prefab, new Vector3(0f, 1f, 0f));
        // Only rocks are accepted; the trigger child below is what detects them.
        generator.collectedTypes = new[] { CollectibleType.Rock };
        var collecting = Child("Collecting", prefab, new Vector3(0f, 0.5f, 0f)).gameObject;
        collecting.AddComponent<BoxCollider>().isTrigger = true;
        collecting.AddComponent<CollectibleObjectsCollectorComponent>().collectingTrigger = collecting;
        return prefab;
    }

    public static GameObject Silos(int storage)
    {
        var generator = Prefab<SilosStructureGeneratorComponent>("Silos");
        // A single level, so storage is this prefab's whole capacity; the tests read it back as
        // MaxAmmount.
        generator.storageSpaceByLevel = new[] { storage };
        return generator.gameObject;
    }

    /// <summary>
    /// A collectible prefab: a small ball with a body, and its model's type and value.
    /// </summary>
    public static GameObject Collectible(CollectibleType type, int value)
    {
        var prefab = EngineHost.CreatePrefab(type.ToString());
        // A 0.15 radius ball with a Rigidbody, so a dropped item falls and collides.
        prefab.AddComponent<SphereCollider>().radius = 0.15f;
        prefab.AddComponent<Rigidbody>();
        var collectible = prefab.AddComponent<CollectibleObjectComponent>();
        collectible.collectibleType = type;
        // The same value goes into all three value fields, so the item is worth value whichever
        // type it is.
        collectible.fruitValue = collectible.gemValue = collectible.rockValue = value;
        // 60 s outlasts the tests' runs of up to 20 s; a test that needs decay lowers it.
        collectible.lifespan = 60f;
        return prefab;
    }

    public static ICollectibleObject Drop(GameObject prefab, Vector3 position)
    {
        // Raising by the 0.15 radius puts the ball's lowest point at the given height.
        var item = (GameObject)UnityEngine.Object.Instantiate(prefab, position + Vector3.up * 0.15f, Quaternion.identity);
        // Returns the game-side model, which the tests check for IsDestroyed or compare by
        // identity.
        return item.GetComponent<CollectibleObjectComponent>().CollectibleObject;
    }

    /// <summary>
    /// A PSI tower with its capsule animation, worker spawn point and a gems trigger on top.
    /// </summary>
    public static GameObject Tower()
    {
        var generator = Prefab<PSITowerStructureGeneratorComponent>("PSITower");
        var prefab = generator.gameObject;
        // Spawn point 1.5 units behind the tower's centre; the create-Mims test expects new
        // workers within 0.3 of it.
        generator.spawnPoint = Child("SpawnPoint", prefab, new Vector3(0f, 0f, -1.5f));
        generator.notificationPositions = new[] { Child("Notification", prefab, new Vector3(0f, 2f, 0f)) };
        // The clip is stored on the generator and also added to the prefab's Animation under the
        // name "capsule".
        generator.capsuleLaunchAndReturn = Kit.Clip("capsule", 1f);
        prefab.AddComponent<Animation>().AddClip(generator.capsuleLaunchAndReturn, "capsule");
        generator.psiGenerationEffectPrefab = EngineHost.CreatePrefab("PSIEffect");
        generator.capsuleLaunchSound.soundName = SoundName.CapsuleLaunch;
        generator.capsuleLandSound.soundName = SoundName.CapsuleLand;
        // The gems trigger is half a unit up, and the GemsConsumerComponent sits on the same
        // object.
        var gems = Child("GemsTrigger", prefab, new Vector3(0f, 0.5f, 0f)).gameObject;
        var trigger = gems.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        gems.AddComponent<GemsConsumerComponent>();
        return prefab;
    }

    /// <summary>
    /// A technology's data and its registered prerequisites with a gems and biomass cost.
    /// </summary>
    public static TechnologyPrerequisitesRegisterationComponent Technology(TechnologyName name, int gems, int bioMass, params float[] values)
    {
        // Everything sits on one holder named after the technology: its data with the values
        // array, a gems and biomass cost, and the prerequisites registration returned to the
        // tests, which can add more cost or condition components to the same object.
        var holder = new GameObject(name.ToString());
        var data = holder.AddComponent<TechnologyDataComponent>();
        data.technologyName = name;
        // values are passed through unchanged, such as (0f, 1f) or (3f, 1f) in the tests.
        data.data = new TechnologyData { values = values };
        var cost = holder.AddComponent<GemsBioMassCostComponent>();
        cost.gems = gems;
        cost.bioMass = bioMass;
        var prerequisites = holder.AddComponent<TechnologyPrerequisitesRegisterationComponent>();
        prerequisites.technologyName = name;
        return prerequisites;
    }

    public static GameObject Generator(float productionTime, int cost, float ratio)
    {
        var generator = Prefab<GeneratorStructureGeneratorComponent>("Generator");
        generator.notificationPosition = Child("Notification", generator.gameObject, new Vector3(0f, 2f, 0f));
        generator.generatorWorkSound.soundName = SoundName.GeneratorWork;
        generator.unitOfEnergyProductionTime = productionTime;
        generator.unitOfEnergyProductionCost = cost;
        // A single level; with productionTime 1, cost 2 and ratio 1, the generator test expects 4
        // biomass used in 2.5 s.
        generator.productionRatioByLevel = new[] { ratio };
        return generator.gameObject;
    }

    public static GameObject Accumulator(float capacity)
    {
        var generator = Prefab<AccumulatorGeneratorComponent>("Accumulator");
        generator.notificationPositions = Child("Notification", generator.gameObject, new Vector3(0f, 2f, 0f));
        generator.workSound.soundName = SoundName.GeneratorWork;
        generator.energyCapacity = capacity;
        return generator.gameObject;
    }

    /// <summary>
    /// A spaceport with its transporter, door, loading area in front and gem drop point.
    /// </summary>
    public static GameObject Spaceport(float flightTime)
    {
        // The transporter prefab is built first because the spaceport generator below references
        // it.
        var transporter = EngineHost.CreatePrefab("Transporter").AddComponent<TransporterComponent>();
        transporter.landing = Kit.Clip("landing", 1f);
        transporter.takeoff = Kit.Clip("takeoff", 1f);
        transporter.floating = Kit.Clip("floating", 1f);
        transporter.selectionPrefab = EngineHost.CreatePrefab("Selection");
        transporter.engineWorkSound.soundName = SoundName.TransporterEngine;
        transporter.takeoffSound.soundName = SoundName.TransportrStart;
        transporter.landSound.soundName = SoundName.TransporterLanding;

        var generator = Prefab<SpaceportStructureGeneratorComponent>("Spaceport");
        var prefab = generator.gameObject;
        generator.baseTransporterFlightTime = flightTime;
        generator.transporterPrefab = transporter.gameObject;
        // Inside and door are separate trigger objects, both placed one unit in front of the
        // spaceport and half a unit up.
        generator.insideArea = Child("Inside", prefab, new Vector3(0f, 0.5f, -1f)).gameObject;
        generator.insideArea.AddComponent<BoxCollider>().isTrigger = true;
        generator.doorArea = Child("Door", prefab, new Vector3(0f, 0.5f, -1f)).gameObject;
        generator.doorArea.AddComponent<BoxCollider>().isTrigger = true;
        generator.transporterSocket = Child("Socket", prefab, new Vector3(0f, 1f, 0f));
        generator.gemGenerationPoint = Child("Gems", prefab, new Vector3(1.5f, 1f, 0f));
        // Gems come from a gem prefab worth 1, at a point 1.5 units to the side and one unit up.
        generator.gemPrefab = Collectible(CollectibleType.Gem, 1);
        generator.doorState = Kit.Clip("door", 1f);
        // The door clip is played through an Animation added to the spaceport object itself.
        generator.animationObject = prefab.AddComponent<Animation>();
        generator.doorSound.soundName = SoundName.spaceport_door;
        return prefab;
    }
}
