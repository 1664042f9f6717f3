/*
 * Runs the resource economy end to end: workers carrying fruit, gems and rocks to structures,
 * plants growing and dropping fruit, energy from generators, turbines and accumulators, and the
 * costs and prerequisites behind orders. Each test starts from Economy and places EconomyKit
 * prefabs on grid cells. It then runs simulated time and checks storage amounts, destroyed items
 * or the state of order buttons. Orders go through the structure's own orders menu, so they meet
 * the same enabled and visible bindings a player does.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Collect resources, energy, costs and prerequisites.
/// </summary>
public class EconomyTests : GameTest
{
    /// <summary>
    /// Loads the game, then registers the worker and chicken types, two technologies and every
    /// sound the EconomyKit prefabs name, so those prefabs can be placed after this returns.
    /// </summary>
    private static GameRoot Economy()
    {
        var root = Loaded();
        EngineHost.Build(() =>
        {
            Kit.Characters(Kit.Character(CharacterType.MimsWorker, AIType.Worker), Kit.Character(CharacterType.Chicken, AIType.Herd));
            Kit.Technologies(TechnologyName.TechnologyFarm, TechnologyName.TechnologyElectricity);
            Kit.Sounds(SoundName.ExtractorWork, SoundName.GeneratorWork, SoundName.CapsuleLaunch, SoundName.CapsuleLand,
                SoundName.TransporterEngine, SoundName.TransportrStart, SoundName.TransporterLanding, SoundName.spaceport_door);
        });
        return root;
    }

    private static BaseControlGUIModel Button(IStructure structure, string name)
    {
        // Single throws unless the menu holds exactly one item with that model name, so a renamed
        // or missing button fails here.
        return (BaseControlGUIModel)structure.OrdersMenuModelProvider.OrdersMenuModel.Items.Single(i => i.GUIModelName == name).GUIModel;
    }

    /// <summary>
    /// The player's click on an enabled, visible button of the structure's orders menu.
    /// </summary>
    private static void Order(IStructure structure, string name)
    {
        var button = Button(structure, name);
        // Fails with the button's name as the message when the button is disabled or hidden.
        Assert.True(button.EnabledBinding.Enabled && button.VisibleBinding.Visible, name);
        button.ActionBinding.DoAction();
    }

    private static void Wind(float speed)
    {
        EngineHost.Build(() =>
        {
            var wind = new GameObject("Wind").AddComponent<SetWindSpeedComponent>();
            // Equal minimum and maximum fix the wind at speed.
            wind.minWindSpeed = wind.maxWindSpeed = speed;
        });
    }

    /// <summary>
    /// A grown plant at cell (2, 2) that bears the given fruit.
    /// </summary>
    private static FruitPlantComponent Plant(GameObject fruit)
    {
        var plant = new GameObject("Plant").AddComponent<FruitPlantComponent>();
        plant.transform.position = EconomyKit.At(2, 2);
        plant.growth = Kit.Clip("growth", 1f);
        plant.gameObject.AddComponent<Animation>().AddClip(plant.growth, "growth");
        // An age ratio of 1 starts the plant at its full age.
        plant.initialAgeRatio = 1f;
        plant.fruit = fruit;
        return plant;
    }

    [Fact]
    public void AWorkerThrowsAFruitIntoTheExtractorForBiomass()
    {
        var root = Economy();
        EconomyKit.Place<Silos>(EconomyKit.Silos(100), 1, 14);
        // Silos come first so biomass has storage; with capacity 100, the 10-value fruit fits
        // whole.
        EconomyKit.Place<Extractor>(EconomyKit.Extractor(), 4, 10);
        Kit.Spawn(CharacterType.MimsWorker, EconomyKit.At(4, 4));
        var fruit = EconomyKit.Drop(EconomyKit.Collectible(CollectibleType.BioFruit, 10), EconomyKit.At(7, 5));

        // 20 s lets the worker go from (4, 4) to the fruit at (7, 5) and bring it to the extractor
        // at (4, 10).
        EngineHost.Run(20f);

        Assert.Equal(100, root.ResourcesManager.BioMassStorageManager.MaxAmmount.Value);
        Assert.Equal(10, root.ResourcesManager.BioMassStorageManager.CurrentAmmount.Value);
        Assert.True(fruit.IsDestroyed);
    }

    [Fact]
    public void IdleWanderingWorkersCollectAFruitDroppedLater()
    {
        var root = Economy();
        Kit.Spawn(CharacterType.MimsWorker, EconomyKit.At(4, 4));
        Kit.Spawn(CharacterType.MimsWorker, EconomyKit.At(6, 4));
        // The workers are already idle and wandering when the structures and the fruit appear 2 s
        // later.
        EngineHost.Run(2f);
        EconomyKit.Place<Silos>(EconomyKit.Silos(100), 1, 14);
        EconomyKit.Place<Extractor>(EconomyKit.Extractor(), 4, 10);
        var fruit = EconomyKit.Drop(EconomyKit.Collectible(CollectibleType.BioFruit, 10), EconomyKit.At(7, 5));

        EngineHost.Run(15f);

        Assert.Equal(10, root.ResourcesManager.BioMassStorageManager.CurrentAmmount.Value);
        Assert.True(fruit.IsDestroyed);
    }

    [Fact]
    public void TheKnivesTakeOnlyBiomassFruitWhileOnAndUpToTheStorage()
    {
        var root = Economy();
        EconomyKit.Place<Silos>(EconomyKit.Silos(15), 1, 14);
        var extractor = EconomyKit.Place<Extractor>(EconomyKit.Extractor(), 4, 10);
        var bioMass = root.ResourcesManager.BioMassStorageManager.CurrentAmmount;
        // Dropped straight onto the knives; the red fruit is destroyed but adds no biomass.
        var red = EconomyKit.Drop(EconomyKit.Collectible(CollectibleType.RedFruit, 10), EconomyKit.At(4, 10));
        EngineHost.Run(0.5f);
        Assert.True(red.IsDestroyed);
        Assert.Equal(0, bioMass.Value);

        // Switches the extractor off, so the next biomass fruit lies on the knives untouched.
        Order(extractor, "OrdersMenuOnOff");
        var fruit = EconomyKit.Collectible(CollectibleType.BioFruit, 10);
        var first = EconomyKit.Drop(fruit, EconomyKit.At(4, 10));
        EngineHost.Run(0.5f);
        Assert.False(first.IsDestroyed);

        // Back on, the waiting fruit is cut; the second 10-value fruit would bring the total to
        // 20, but the 15-unit silos caps biomass at 15, and then the extractor takes no more
        // fruit.
        Order(extractor, "OrdersMenuOnOff");
        EngineHost.Run(0.5f);
        Assert.True(first.IsDestroyed);
        EconomyKit.Drop(fruit, EconomyKit.At(4, 10));
        EngineHost.Run(0.5f);
        Assert.Equal(15, bioMass.Value);
        Assert.False(extractor.CanReceiveFruits());
    }

    [Fact]
    public void AWorkerThrowsAGemIntoTheTower()
    {
        var root = Economy();
        EngineHost.Build(() => EconomyKit.Technology(TechnologyName.CreateMims, 0, 0, 0f, 1f));
        EconomyKit.Place<PSITower>(EconomyKit.Tower(), 4, 10);
        Kit.Spawn(CharacterType.MimsWorker, EconomyKit.At(4, 4));
        var gem = EconomyKit.Drop(EconomyKit.Collectible(CollectibleType.Gem, 7), EconomyKit.At(7, 5));

        EngineHost.Run(20f);

        // The gem's value of 7 reaches gem storage whole.
        Assert.Equal(7, root.ResourcesManager.GemsStorageManager.CurrentAmmount.Value);
        Assert.True(gem.IsDestroyed);
    }

    [Fact]
    public void AWorkerDeliversARockToACollectorOfRocks()
    {
        Economy();
        var collector = EconomyKit.Place<CollectibleObjectsCollector>(EconomyKit.RocksCollector(), 4, 10);
        ICollectibleObject collected = null;
        // Captures what the collector reports, so the check below can require it to be the very
        // object that was dropped.
        collector.CollectibleCollected += (sender, args) => collected = args.Collectible;
        Kit.Spawn(CharacterType.MimsWorker, EconomyKit.At(4, 4));
        var rock = EconomyKit.Drop(EconomyKit.Collectible(CollectibleType.Rock, 1), EconomyKit.At(7, 5));

        EngineHost.Run(20f);

        Assert.Same(rock, collected);
        Assert.True(rock.IsDestroyed);
    }

    [Fact]
    public void ASpaceportFliesItsAnimalsAwayAndLandsWithGems()
    {
        var root = Economy();
        EngineHost.Build(() =>
        {
            EconomyKit.Technology(TechnologyName.RefuelTransporter, 0, 0, 0f, 1f);
            EconomyKit.Technology(TechnologyName.ChickenCreate, 0, 0, 3f, 1f);
            foreach (var upgrade in new[] { TechnologyName.TransporterCapacityL2, TechnologyName.TransporterSpeedL2, TechnologyName.TransporterRefuelSpeedUp })
            {
                // The three transporter technologies are registered as upgrades, unlike the refuel
                // and chicken ones.
                EconomyKit.Technology(upgrade, 0, 0, 0f, 1f).isUpgrade = true;
            }
        });
        var spaceport = EconomyKit.Place<Spaceport>(EconomyKit.Spaceport(3f), 8, 8);
        var chicken = Kit.Spawn(CharacterType.Chicken, EconomyKit.At(4, 4));
        EngineHost.Run(1.5f);

        // Refuel, wait 1.1 s, load, then allow 10 s for the chicken to be taken in; exactly one
        // character is stored.
        Order(spaceport, "TransporterRefuel");
        EngineHost.Run(1.1f);
        Order(spaceport, "TransporterLoad");
        EngineHost.Run(10f);
        Assert.Single(spaceport.StoredCharacters);

        // Takeoff destroys the stored chicken at once; the 3 s flight and the landing fit in the 5
        // s run, after which three gems lie in the scene and the transporter is docked.
        Order(spaceport, "TransporterTakeoff");
        Assert.True(chicken.IsDestroyed);
        EngineHost.Run(5f);
        Assert.Equal(3, Object.FindObjectsOfType<CollectibleObjectComponent>().Count(c => c.CollectibleObject is Gem));
        Assert.True(spaceport.IsDocked.Value);
    }

    [Fact]
    public void AnExplodingPlantWithoutAReleaseClipWaitsItsPauseThenBursts()
    {
        Economy();
        var fruitPrefab = EconomyKit.Collectible(CollectibleType.BioFruit, 10);
        EngineHost.Build(() =>
        {
            var plant = Plant(fruitPrefab);
            plant.releaseMode = ReleaseMode.Explosion;
            // Grow pauses fixed at 1 s: no fruit exists after 0.5 s, and two exist after 1.5 s.
            plant.newFruitGrowMinPause = plant.newFruitGrowMaxPause = 1f;
        });

        EngineHost.Run(0.5f);
        Assert.Empty(Object.FindObjectsOfType<CollectibleObjectComponent>());
        EngineHost.Run(1f);
        Assert.Equal(2, Object.FindObjectsOfType<CollectibleObjectComponent>().Length);
    }

    [Fact]
    public void APlantRipensItsFruitAndTheDroppedFruitDecays()
    {
        Economy();
        var fruitPrefab = EconomyKit.Collectible(CollectibleType.BioFruit, 10);
        // Lifespan lowered from 60 s to 2 s, so the dropped fruit decays within the test.
        fruitPrefab.GetComponent<CollectibleObjectComponent>().lifespan = 2f;
        EngineHost.Build(() =>
        {
            var plant = Plant(fruitPrefab);
            plant.fruitGrowTime = 2f;
            // With a grow time of 2 s and no pause, the fruit in socket1 is half grown at 1 s
            // (checked as 0.4 to 0.6), ripe and decaying at 2.1 s, and gone 2.5 s later, past its
            // 2 s lifespan.
            plant.newFruitGrowMaxPause = 0f;
            EconomyKit.Child("socket1", plant.gameObject, new Vector3(0f, 1f, 0f));
        });

        EngineHost.Run(1f);
        var fruit = (Fruit)Object.FindObjectOfType<CollectibleObjectComponent>().CollectibleObject;
        Assert.InRange(fruit.GetGrowthRatio(), 0.4f, 0.6f);
        Assert.False(fruit.IsCollectible);

        EngineHost.Run(1.1f);
        Assert.True(fruit.IsFullyGrown);
        Assert.True(fruit.IsCollectible && fruit.IsDecaying);

        EngineHost.Run(2.5f);
        Assert.True(fruit.IsDestroyed);
    }

    [Fact]
    public void TheTowersCreateMimsOrderPaysAndAddsAWorker()
    {
        var root = Economy();
        EngineHost.Build(() =>
        {
            // CreateMims costs 10 gems, and the first 5 added gems leave the button disabled.
            EconomyKit.Technology(TechnologyName.CreateMims, 10, 0, 0f, 2f);
            new GameObject("Gems").AddComponent<AddGemsComponent>().gemsCount = 5;
        });
        var tower = EconomyKit.Place<PSITower>(EconomyKit.Tower(), 8, 8);
        EngineHost.Step(0.02f);
        Assert.False(Button(tower, "MimsCreate").EnabledBinding.Enabled);

        // Another 5 reaches the 10 needed; the order spends all of it, so gems drop to 0 and the
        // button is disabled again.
        EngineHost.Build(() => new GameObject("Gems").AddComponent<AddGemsComponent>().gemsCount = 5);
        EngineHost.Step(0.02f);
        Order(tower, "MimsCreate");
        Assert.Equal(0, root.ResourcesManager.GemsStorageManager.CurrentAmmount.Value);
        Assert.False(Button(tower, "MimsCreate").EnabledBinding.Enabled);

        // After 2.1 s one worker exists, within 0.3 units of the tower's SpawnPoint child.
        EngineHost.Run(2.1f);
        Assert.Equal(1, root.ObjectsManager.CharactersManager.MimsWorkersCount.Value);
        var worker = Object.FindObjectOfType<GenericCharacterComponent>().transform.position;
        Assert.InRange((worker - tower.GameObject.transform.Find("SpawnPoint").position).magnitude, 0f, 0.3f);
    }

    [Fact]
    public void PrerequisitesAreTheAndOfTheirCostsAndConditions()
    {
        var root = Economy();
        var silos = EconomyKit.Silos(100);
        TechnologyPrerequisitesRegisterationComponent registration = null;
        EngineHost.Build(() =>
        {
            EconomyKit.Technology(TechnologyName.CreateMims, 0, 0, 0f, 1f);
            // Costs 10 gems and 5 biomass, plus 1 PSI and a condition naming the silos prefab;
            // FindCosts reports three costs.
            registration = EconomyKit.Technology(TechnologyName.TechnologyEconomic, 10, 5, 0f, 1f);
            registration.gameObject.AddComponent<PSICostComponent>().psi = 1;
            registration.gameObject.AddComponent<StructureTechConditionComponent>().structureConditions =
                new[] { new StructureTechCondition.StructureCondition { structurePrefab = silos, structurePrefabs = new GameObject[0] } };
            new GameObject("Gems").AddComponent<AddGemsComponent>().gemsCount = 10;
        });
        EngineHost.Step(0.02f);
        var prerequisites = registration.TechnologyPrerequisites;
        Assert.Equal(3, prerequisites.FindCosts().Length);
        Assert.False(prerequisites.IsFulfilled.Value);

        // Silos and biomass alone leave the prerequisites unfulfilled; only once a tower has run
        // for 2.5 s do they hold.
        EconomyKit.Place<Silos>(silos, 1, 14);
        EngineHost.Build(() => new GameObject("BioMass").AddComponent<AddBioMassComponent>().bioMass = 5);
        EngineHost.Step(0.02f);
        Assert.False(prerequisites.IsFulfilled.Value);

        EconomyKit.Place<PSITower>(EconomyKit.Tower(), 8, 8);
        EngineHost.Run(2.5f);
        Assert.True(prerequisites.IsFulfilled.Value);

        // Paying every cost empties gems and biomass and turns the prerequisites false again;
        // paying the first cost once more throws GameException.
        foreach (var cost in prerequisites.FindCosts())
        {
            cost.Pay();
        }
        Assert.False(prerequisites.IsFulfilled.Value);
        Assert.Equal(0, root.ResourcesManager.GemsStorageManager.CurrentAmmount.Value);
        Assert.Equal(0, root.ResourcesManager.BioMassStorageManager.CurrentAmmount.Value);
        Assert.Throws<GameException>(() => prerequisites.FindCosts()[0].Pay());
    }

    [Fact]
    public void AGeneratorBurnsBiomassIntoTheTowersEnergy()
    {
        var root = Economy();
        EngineHost.Build(() => EconomyKit.Technology(TechnologyName.CreateMims, 0, 0, 0f, 1f));
        EconomyKit.Place<Silos>(EconomyKit.Silos(100), 1, 14);
        EngineHost.Build(() => new GameObject("BioMass").AddComponent<AddBioMassComponent>().bioMass = 10);
        EconomyKit.Place<PSITower>(EconomyKit.Tower(), 8, 8);
        EngineHost.Step(0.02f);
        var energy = root.ResourcesManager.EnergyRequestsManager;
        // A placed tower asks for 20 energy and reports missing electricity while nothing produces
        // any.
        Assert.Equal(20, energy.GetCurrentEnergyNeeds());
        Assert.True(root.ResourcesManager.PSIManager.IsMissingElectricity);

        EconomyKit.Place<Generator>(EconomyKit.Generator(1f, 2, 1f), 3, 3);
        // At 1 s per unit costing 2 biomass, two units in 2.5 s burn 4 of the 10 biomass, leaving
        // 6; the tower's need falls below 20.
        EngineHost.Run(2.5f);

        Assert.Equal(6, root.ResourcesManager.BioMassStorageManager.CurrentAmmount.Value);
        Assert.InRange(energy.GetCurrentEnergyNeeds(), 0, 19);
        Assert.False(root.ResourcesManager.PSIManager.IsMissingElectricity);
    }

    [Fact]
    public void AWindTurbineFillsAnAccumulatorOnlyInTheWind()
    {
        Economy();
        Wind(0f);
        var accumulator = EconomyKit.Place<Accumulator>(EconomyKit.Accumulator(10f), 3, 3);
        EconomyKit.Place<WindTurbine>(EconomyKit.Prefab<WindTurbineStructureGeneratorComponent>("WindTurbine").gameObject, 5, 3);
        EngineHost.Run(3f);
        // With no wind the accumulator stays empty for 3 s; at speed 2 it holds 2 after 4.1 s.
        Assert.Equal(0f, accumulator.CurrentEnergy);

        Wind(2f);
        EngineHost.Run(4.1f);
        Assert.Equal(2f, accumulator.CurrentEnergy);
    }

    [Fact]
    public void AnAccumulatorStoresAllTheGeneratorMakesAndFeedsTheTower()
    {
        var root = Economy();
        EngineHost.Build(() => EconomyKit.Technology(TechnologyName.CreateMims, 0, 0, 0f, 1f));
        EconomyKit.Place<Silos>(EconomyKit.Silos(100), 1, 14);
        EngineHost.Build(() => new GameObject("BioMass").AddComponent<AddBioMassComponent>().bioMass = 10);
        var accumulator = EconomyKit.Place<Accumulator>(EconomyKit.Accumulator(100f), 3, 3);
        EconomyKit.Place<Generator>(EconomyKit.Generator(1f, 1, 1.5f), 5, 3);
        // At 1 biomass per 1 s unit and ratio 1.5, four units in 4.1 s store 4 × 1.5 = 6 energy.
        EngineHost.Run(4.1f);
        Assert.Equal(6f, accumulator.CurrentEnergy);

        EconomyKit.Place<PSITower>(EconomyKit.Tower(), 8, 8);
        EngineHost.Step(0.02f);
        // The tower takes all 6 within one frame, and afterwards no electricity is missing.
        Assert.Equal(0f, accumulator.CurrentEnergy);
        EngineHost.Run(1.5f);
        Assert.False(root.ResourcesManager.PSIManager.IsMissingElectricity);
    }

    [Fact]
    public void AGenerationSpotOffTheGridStillTakesAWorkerCaller()
    {
        Economy();
        EngineHost.Build(() => EconomyKit.Technology(TechnologyName.CreateMims, 10, 0, 0f, 2f));
        var prefab = EconomyKit.Tower();
        prefab.GetComponent<PSITowerStructureGeneratorComponent>().psiGenerationSpots =
            new[] { EconomyKit.Child("Spot", prefab, new Vector3(0f, 0f, -100f)) };
        var tower = EconomyKit.Place<PSITower>(prefab, 8, 8);
        EngineHost.Step(0.02f);

        // The order still raises the tower's PSI character limit to 1 within 0.5 s.
        Order(tower, "ManaMimsIncrease");
        EngineHost.Run(0.5f);

        Assert.Equal(1, tower.CurrentMaxPSICharacters.Value);
    }
}
