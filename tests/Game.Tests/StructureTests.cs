/*
 * Places, builds, demolishes and removes structures through the game's grid, resource and
 * user-control systems, and fires an upgraded defence tower at a bear. Most tests go through
 * `LoadedWith`, which loads the example level, builds the scene objects and steps once so that
 * their start logic runs before anything is checked. Results are read back from the grid system,
 * the movement grid, the structures collection, resource amounts, messenger events and the objects
 * found by name in the scene. Clicks and key presses only take effect through the current
 * user-control state, so several tests check which state is active after an action. `FlameTower`
 * builds the tower prefab that the last test places and upgrades.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Placing structures (player and level), building them with a worker and demolishing them, and a
/// defence tower firing.
/// </summary>
public class StructureTests : GameTest
{
    /// <summary>
    /// Two cells of the example level: `Free` starts empty, and `Other` is the cell used for
    /// occupied or second placements.
    /// </summary>
    private static readonly Cell Free = new Cell(7, 8);
    private static readonly Cell Other = new Cell(5, 8);

    /// <summary>
    /// The single step after the build lets the placed objects register with the grid before a test
    /// looks them up.
    /// </summary>
    private static GameRoot LoadedWith(System.Action sceneObjects)
    {
        var root = Loaded();
        EngineHost.Build(sceneObjects);
        EngineHost.Step(0.02f);
        return root;
    }

    /// <summary>
    /// A freed cell must hold no structure and must be walkable again on the movement grid.
    /// </summary>
    private static void AssertFree(GameRoot root, Cell cell)
    {
        Assert.Null(root.GridSystem.GetStructureAt(cell));
        Assert.True(root.MovementGrid.IsWalkable(cell));
    }

    [Fact]
    public void AClickWithTheCostsAtHandPlacesTheStructure()
    {
        var hut = StructuresKit.Hut();
        var root = LoadedWith(() =>
        {
            // The hut costs 30 in House technology resources; the 50 added below leave 50 − 30 =
            // 20 after placement.
            StructuresKit.Price(hut, TechnologyName.House, 30);
            StructuresKit.PlacingButton(hut);
            Kit.Sounds(SoundName.ConstructionPlace);
        });
        root.ResourcesManager.PSIManager.Add(50);
        IStructure added = null;
        Messenger.AddListener<StructureAddedMessage>(MessangerMessage.StructureAdded, m => added = m.Structure);

        // Invoking the hut button's action starts placement mode; pointing at a cell then shows
        // the ghost preview.
        root.GUIModelsManager.GetModel("Hut").GetBinding<IActionBinding>().DoAction();
        StructuresKit.Point(Free);
        Assert.NotNull(GameObject.Find("HutGhost(Clone)"));
        // One press of key 1 before the click is expected to leave the structure at Angle270.
        StructuresKit.Press(1);
        StructuresKit.Click(Free);

        var structure = root.GridSystem.GetStructureAt(Free);
        Assert.Same(added, structure);
        Assert.Equal(StructureOrientation.Angle270, structure.StructureOrientation);
        Assert.False(root.MovementGrid.IsWalkable(Free));
        // An occupied cell refuses any further placement, in whatever orientation.
        Assert.False(root.GridSystem.IsPlacementValid(structure.PrebuildData, Free, StructureOrientation.Angle0));
        Assert.Equal(20, root.ResourcesManager.PSIManager.CurrentAmmount.Value);
        Assert.True(StructuresKit.IsPlaying(SoundName.ConstructionPlace));
        // A successful placement ends placement mode and removes the ghost.
        Assert.IsType<DefaultUserControlState>(root.UserControlState);
        Assert.Null(GameObject.Find("HutGhost(Clone)"));
    }

    [Fact]
    public void RefusedClicksPlaceNothingAndKeepPlacing()
    {
        var hut = StructuresKit.Hut();
        var tent = StructuresKit.Hut("Tent", canBePlacedOutsideRange: false);
        var root = LoadedWith(() =>
        {
            StructuresKit.Price(hut, TechnologyName.House, 30);
            StructuresKit.PlacingButton(hut);
            StructuresKit.PlacingButton(tent);
            StructuresKit.Place(tent, Other);
            Kit.Sounds(SoundName.OrderError);
        });

        root.GUIModelsManager.GetModel("Hut").GetBinding<IActionBinding>().DoAction();
        // With no resources, the click places nothing and also plays no error sound.
        StructuresKit.Click(Free);
        Assert.Null(root.GridSystem.GetStructureAt(Free));
        Assert.False(StructuresKit.IsPlaying(SoundName.OrderError));

        root.ResourcesManager.PSIManager.Add(50);
        // `Other` already holds the tent, so even with resources the click is refused: the tent
        // stays, the error sound plays and no resources are spent.
        StructuresKit.Click(Other);
        Assert.Equal("Tent(Clone)", root.GridSystem.GetStructureAt(Other).GameObject.name);
        Assert.True(StructuresKit.IsPlaying(SoundName.OrderError));
        Assert.Equal(50, root.ResourcesManager.PSIManager.CurrentAmmount.Value);

        // The 0.2 s wait lets the first error sound end, so the next `IsPlaying` check reflects
        // the new refusal.
        EngineHost.Run(0.2f);
        root.GUIModelsManager.GetModel("Tent").GetBinding<IActionBinding>().DoAction();
        // The tent cannot be placed outside range, and `Free` is refused for it with an error
        // sound.
        StructuresKit.Click(Free);
        Assert.Null(root.GridSystem.GetStructureAt(Free));
        Assert.True(StructuresKit.IsPlaying(SoundName.OrderError));

        Assert.IsType<ObjectPlacingUserControlState>(root.UserControlState);
        // Escape is pressed and released across two steps, so both the key-down and the key-up are
        // seen.
        EngineHost.SetKey(KeyCode.Escape, true);
        EngineHost.Step(0.02f);
        EngineHost.SetKey(KeyCode.Escape, false);
        EngineHost.Step(0.02f);
        Assert.IsType<DefaultUserControlState>(root.UserControlState);
        Assert.Null(GameObject.Find("TentGhost(Clone)"));
    }

    [Fact]
    public void TheLevelPlacesItsStructuresAndLoadsSavedOnes()
    {
        var hut = StructuresKit.Hut();
        var root = LoadedWith(() =>
        {
            StructuresKit.Place(hut, Free, StructureOrientation.Angle90);
            // A second structure placed on the occupied `Free` cell is not added; the hut placed
            // first keeps the cell.
            StructuresKit.Place(StructuresKit.Hut("Tent"), Free);
            new GameObject("Structures").AddComponent<StructureLevelDataLoaderComponent>().serializablePrefabs = new[] { hut };
            // The saved level data places a hut on cell (5, 8), which is `Other`, at Angle180 and
            // level 2; `StructureLevelDataLoaderComponent` resolves `PrefabName` against its
            // `serializablePrefabs`.
            new GameObject("LevelData").AddComponent<DeserializeLevelDataComponent>().levelDataFile = new TextAsset(
                "<ArrayOfSerializableLevelObjectData xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'><SerializableLevelObjectData>" +
                "<PrefabName>Hut</PrefabName><ObjectData xsi:type='StructureObjectData'><StructureOrientation>Angle180</StructureOrientation>" +
                "<Cell><x>5</x><z>8</z></Cell><Orientation><y>180</y></Orientation><Scale><x>1</x><y>1</y><z>1</z></Scale><Level>2</Level>" +
                "</ObjectData></SerializableLevelObjectData></ArrayOfSerializableLevelObjectData>");
        });

        var placed = root.GridSystem.GetStructureAt(Free);
        Assert.Equal("Hut(Clone)", placed.GameObject.name);
        Assert.Equal(StructureOrientation.Angle90, placed.StructureOrientation);
        var loaded = root.GridSystem.GetStructureAt(Other);
        Assert.Equal(StructureOrientation.Angle180, loaded.StructureOrientation);
        Assert.Equal(2, loaded.Level);
        Assert.False(root.MovementGrid.IsWalkable(Other));
        // Two structures in total, the placed hut and the loaded one, confirm that the tent was
        // not added.
        Assert.Equal(2, root.StructuresCollection.FindStructures<IStructure>().Length);
    }

    [Fact]
    public void AStructureAlignedToTheTerrainStandsAlongTheSlopeInEveryOrientation()
    {
        EngineHost.RegisterLevel("ramp", () =>
        {
            // A box on the terrain layer, tilted 15° about z, gives the level a slope for the
            // terrain grid to sample.
            var ramp = new GameObject("Ramp") { layer = ExampleLevel.TerrainLayer };
            ramp.AddComponent<BoxCollider>().size = new Vector3(6f, 1f, 6f);
            ramp.transform.position = new Vector3(-4f, 0f, -4f);
            ramp.transform.rotation = Quaternion.Euler(0f, 0f, 15f);
            ExampleLevel.Build();
        });
        EngineHost.LoadLevel("ramp");
        EngineHost.Step(0.02f);
        var hut = StructuresKit.Hut();
        // With `allignToTerrain` set, the placed structure's up vector must match the cell normal
        // to within 0.1°.
        hut.GetComponent<StructurePrebuildDataComponent>().allignToTerrain = true;
        var cell = new Cell(3, 3);
        EngineHost.Build(() => StructuresKit.Place(hut, cell, StructureOrientation.Angle90));

        var up = GameRoot.Instance.GridSystem.GetStructureAt(cell).GameObject.transform.up;
        Assert.True(Vector3.Angle(GameRoot.Instance.TerrainGrid.GetCellNormal(cell), up) < 0.1f, up.ToString());
    }

    [Fact]
    public void AWorkerBuildsTheYardIntoItsStructure()
    {
        var hut = StructuresKit.Hut();
        var root = LoadedWith(() =>
        {
            Kit.Characters(Kit.Character(CharacterType.MimsWorker, AIType.Worker));
            // The yard takes the hut as the structure it turns into; its construction ghost is
            // shown while it waits for a worker.
            StructuresKit.Place(StructuresKit.Yard(hut, 2f), Free);
        });
        Kit.Spawn(CharacterType.MimsWorker, new Vector3(-4f, 0f, -4f));
        Assert.Equal(1, root.StructuresCollection.ConstructionYardsCount);
        Assert.NotNull(GameObject.Find("HutConstructionGhost(Clone)"));

        // Eight seconds give the worker time to walk over and finish the build, after which the
        // yard and its ghost are replaced by the hut.
        EngineHost.Run(8f);

        Assert.Equal(0, root.StructuresCollection.ConstructionYardsCount);
        Assert.Equal("Hut(Clone)", root.GridSystem.GetStructureAt(Free).GameObject.name);
        Assert.Null(GameObject.Find("HutYard(Clone)"));
        Assert.Null(GameObject.Find("HutConstructionGhost(Clone)"));
    }

    [Fact]
    public void AWorkerCalledAwayWhileTurningToBuildFreesItsSpot()
    {
        var yardPrefab = StructuresKit.Yard(StructuresKit.Hut(), 2f);
        // One construction spot, one unit left of the yard centre, so the worker has exactly one
        // cell to engage.
        var spotPrefab = new GameObject("Spot").transform;
        spotPrefab.parent = yardPrefab.transform;
        spotPrefab.localPosition = new Vector3(-1f, 0f, 0f);
        yardPrefab.GetComponent<ConstructionYardStructureGeneratorComponent>().constructionSpots = new[] { spotPrefab };
        var root = LoadedWith(() =>
        {
            Kit.Characters(Kit.Character(CharacterType.MimsWorker, AIType.Worker));
            StructuresKit.Place(yardPrefab, Free);
        });
        var start = new Vector3(-4f, 0f, -4f);
        var worker = Kit.Spawn(CharacterType.MimsWorker, start);
        var yard = (IConstructionYard)root.GridSystem.GetStructureAt(Free);
        var spot = GameObject.Find("Spot").transform;
        // The spot faces back the way the worker comes, so it must turn on arrival.
        spot.rotation = Quaternion.LookRotation(Vector3.Scale(new Vector3(1f, 0f, 1f), start - spot.position));
        var cell = root.TerrainGrid.GetCellAtPointUnsafe(spot.position);
        // Steps the engine for at most 500 × 0.02 s = 10 s until the worker has engaged the spot's
        // cell.
        for (int i = 0; i < 500 && !yard.IsCellEngaged(cell); i++)
        {
            EngineHost.Step(0.02f);
        }
        Assert.True(yard.IsCellEngaged(cell));

        // Clearing the behaviour is expected to release the engaged cell at once, without an
        // engine step.
        worker.AgentAI.Behavior = null;

        Assert.False(yard.IsCellEngaged(cell));
    }

    [Fact]
    public void ADemolishedYardFreesItsCellsAndTakesItsGhost()
    {
        var yardPrefab = StructuresKit.Yard(StructuresKit.Hut(), 2f);
        var root = LoadedWith(() => StructuresKit.Place(yardPrefab, Free));
        IStructure removed = null;
        // The removal message must carry the same structure instance that was demolished.
        Messenger.AddListener<StructureRemovedMessage>(MessangerMessage.StructureRemoved, m => removed = m.Structure);
        var yard = root.GridSystem.GetStructureAt(Free);

        yard.Demolish();
        // One step lets the demolition take effect before the cell and scene are checked.
        EngineHost.Step(0.02f);

        Assert.Same(yard, removed);
        AssertFree(root, Free);
        Assert.Equal(0, root.StructuresCollection.ConstructionYardsCount);
        Assert.Null(GameObject.Find("HutYard(Clone)"));
        Assert.Null(GameObject.Find("HutConstructionGhost(Clone)"));
    }

    [Fact]
    public void AClickOnAStructureOpensItsOrdersMenu()
    {
        var yardPrefab = StructuresKit.Yard(StructuresKit.Hut(), 2f);
        // The selectable layer and the collider are what let a click on the cell hit the yard.
        yardPrefab.layer = ExampleLevel.SelectableLayer;
        yardPrefab.AddComponent<BoxCollider>();
        yardPrefab.AddComponent<StructureOrdersMenuModelProviderComponent>();
        var root = LoadedWith(() =>
        {
            StructuresKit.Place(yardPrefab, Free);
            Kit.Sounds(SoundName.ObjectSelect);
        });
        EngineHost.Step(0.02f);
        IOrdersMenuModelProvider opened = null;
        // The orders menu opens through this message; the listener captures whichever provider it
        // announces.
        Messenger.AddListener<ValueChangedMessage<IOrdersMenuModelProvider>>(MessangerMessage.OrdersMenuModelProviderChanged, m => opened = m.Value);

        StructuresKit.Click(Free);

        Assert.Same(root.GridSystem.GetStructureAt(Free).OrdersMenuModelProvider, opened);
        // The opened menu must offer the Demolish order.
        Assert.Contains(opened.OrdersMenuModel.Items, item => item.GUIModelName == OrdersMenuGUIModels.OrdersMenuDemolish.ToString());
    }

    [Fact]
    public void TheRemoverStateDestroysTheClickedStructure()
    {
        var root = LoadedWith(() => StructuresKit.Place(StructuresKit.Hut(), Free));
        root.UserControlState = new StructureRemoverUserControlState();

        // Clicking an empty cell removes nothing; the hut at `Free` is still there.
        StructuresKit.Click(Other);
        Assert.NotNull(root.GridSystem.GetStructureAt(Free));
        StructuresKit.Click(Free);

        AssertFree(root, Free);
        Assert.Null(GameObject.Find("Hut(Clone)"));
        // The remover state stays active after a removal, so further clicks keep removing.
        Assert.IsType<StructureRemoverUserControlState>(root.UserControlState);
    }

    [Fact]
    public void TheDesignerStatePlacesAnyStructureFreeAndDropsOtherObjects()
    {
        var tent = StructuresKit.Hut("Tent", canBePlacedOutsideRange: false);
        var root = LoadedWith(() => Kit.Sounds(SoundName.ConstructionPlace));
        // The designer state is given a layer mask built from the terrain layer.
        root.UserControlState = new DesignerObjectPlacingUserControlState(1 << ExampleLevel.TerrainLayer);

        root.StructureSelector.ChangeStructure(tent, StructureOrientation.Angle0);
        StructuresKit.Point(Free);
        Assert.NotNull(GameObject.Find("TentGhost(Clone)"));
        // The designer places the tent without resources, even though the tent cannot normally be
        // placed outside range.
        StructuresKit.Click(Free);
        Assert.Equal("Tent(Clone)", root.GridSystem.GetStructureAt(Free).GameObject.name);
        Assert.True(StructuresKit.IsPlaying(SoundName.ConstructionPlace));

        // A prefab that is not a structure is still placed, one unit above the cell centre, but is
        // never entered into the grid.
        root.StructureSelector.ChangeStructure(EngineHost.CreatePrefab("Stone"), StructureOrientation.Angle0);
        StructuresKit.Click(Other);
        var stone = GameObject.Find("Stone(Clone)");
        Assert.True(Vector3.Distance(root.TerrainGrid.GetCellCenterPointUnsafe(Other) + Vector3.up, stone.transform.position) < 0.1f);
        Assert.Null(root.GridSystem.GetStructureAt(Other));
        Assert.IsType<DesignerObjectPlacingUserControlState>(root.UserControlState);
    }

    /// <summary>
    /// A defence tower upgraded to a flame thrower, its flame a particle system on the barrel.
    /// </summary>
    private static GameObject FlameTower()
    {
        // The generator holds separate data for the flame, fear and slow modes; each needs its
        // transforms and prefabs filled in before the prefab is used.
        var generator = EconomyKit.Prefab<DefenceTowerStructureGeneratorComponent>("DefenceTower");
        var prefab = generator.gameObject;
        var flame = generator.flameThrowerData;
        flame.flameThrower = EconomyKit.Child("FlameThrower", prefab, new Vector3(0f, 1f, 0f));
        flame.flameThrowerBarrel = EconomyKit.Child("Barrel", flame.flameThrower.gameObject, new Vector3(0f, 0f, 0.5f));
        flame.flameThrowerBarrel.gameObject.AddComponent<ParticleSystem>();
        // The particle collision component on the barrel is what reports flame hits on characters.
        flame.particleCollisionEvent = flame.flameThrowerBarrel.gameObject.AddComponent<ParticleCollisionWithCharacterEventComponent>();
        var fear = generator.fearTowerData;
        fear.fearTower = fear.effectPosition = EconomyKit.Child("Fear", prefab, Vector3.zero);
        fear.effectPrefab = EngineHost.CreatePrefab("Fright");
        fear.animation = prefab.AddComponent<Animation>();
        fear.effectAnimation = Kit.Clip("fear", 1f);
        var slow = generator.slowTowerData;
        slow.slowTower = slow.effectPosition = EconomyKit.Child("Slow", prefab, Vector3.zero);
        slow.effectPrefab = slow.projectilePrefab = EngineHost.CreatePrefab("Slime");
        generator.notificationPosition = prefab.transform;
        // `charactersLayer` is a layer mask, so the layer index is shifted into a bit.
        generator.charactersLayer = 1 << Kit.CharactersLayer;
        // Only characters of type Bear count as targets.
        generator.targetsPredicate.predicates = new[] { new CharacterPredicate { characterTypes = new[] { CharacterType.Bear } } };
        return prefab;
    }

    [Fact]
    public void AFlameTowerBurnsItsBiomassAndTheBearInRange()
    {
        var root = LoadedWith(() =>
        {
            Kit.Characters(CreaturesKit.Bear());
            Kit.Sounds(SoundName.UpgradeStarted, SoundName.UpgradeCompleted);
            foreach (var mode in new[] { TechnologyName.DefenceTowerFear, TechnologyName.DefenceTowerSlow, TechnologyName.DefenceTowerFlame })
            {
                // Each mode's technology gets data and prerequisites so that its upgrade can be
                // started from the tower menu.
                TechKit.Data(mode, 0f, 1f);
                TechKit.Prerequisites(mode);
            }
        });
        var tower = EconomyKit.Place<DefenceTower>(FlameTower(), 8, 8);
        // After the upgrade is pressed, 1.5 s of engine time is expected to complete it and raise
        // the tower to level 1.
        Assert.True(TechKit.Press(tower, DefenceTowerMenuGUIModels.FlameTowerUpgrade));
        EngineHost.Run(1.5f);
        Assert.Equal(1, tower.Level);
        root.ResourcesManager.BioMassStorageManager.AddStorageSpace(10);
        // Six units of biomass are stored, within 10 units of space, for the flame to use.
        root.ResourcesManager.BioMassStorageManager.Add(6);
        var bear = Kit.Spawn(CharacterType.Bear, EconomyKit.At(8, 9));
        // Taking autonomy away keeps the bear on cell (8, 9), next to the tower at (8, 8), so it
        // stays in range.
        bear.AgentAI.IsAutonomous.Value = false;

        EngineHost.Run(8f);

        // After eight seconds, all stored biomass is expected to be used up and the bear's health
        // to be below 80.
        Assert.Equal(0, root.ResourcesManager.BioMassStorageManager.CurrentAmmount.Value);
        Assert.True(bear.CharacterModel.Health < 80f, "bear at " + bear.CharacterModel.Health);
    }
}
