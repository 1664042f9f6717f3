/*
 * Drives level-scripting components through the engine and checks what they leave in the scene.
 * Each test builds the example level through ScriptingKit.Level, whose delegate adds scene objects
 * and sets their component fields as a designer would, then advances time with EngineHost.Step or
 * Run and reads active flags, counts of "(Clone)" copies, positions, gems and structures. Objects
 * that must appear only after the level has woken are added later through EngineHost.Build. Many
 * run lengths sit just either side of a configured time, so changing a step or a run length can
 * move an assertion across its threshold.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static ScriptingKit;

/// <summary>
/// Level scripting: triggers and activations, spawners, changers, destroyers, links and the
/// Set* components, each driven by the engine in a level.
/// </summary>
public class ScriptingTests : GameTest
{
    [Fact]
    public void AreaSwitchesObjectsAKilledCharacterSpawnsGemsAreAddedAndAnEmptyNestGoes()
    {
        // The grave prefab exists before the level is built so the undertaker component can point
        // at it.
        GameObject lamp = null, nest = null, grave = EngineHost.CreatePrefab("Grave");
        Level(() =>
        {
            lamp = new GameObject("Lamp");
            var activate = new GameObject("Activation").AddComponent<ActivateWhenCharactersInAreaComponent>();
            // Centre (3, 0, 0) with size 2 makes the area x 2 to 4, z -1 to 1; the walk to (2.5,
            // 0.5) enters it and the walk to (-2.5, -2.5) leaves it.
            activate.trigger = Area("Area", new Vector3(3f, 0.5f, 0f), new Vector3(2f, 1f, 2f));
            activate.objectsToSet = new[] { lamp };
            // This 1-unit boundary spans x and z -6.5 to -5.5; the walk toward (-5.5, -5.5)
            // reaches its edge, and the test expects the worker to die there.
            Area("Boundary", new Vector3(-6f, 0.5f, -6f), Vector3.one).gameObject.AddComponent<GameBoundaryComponent>();
            new GameObject("Undertaker").AddComponent<SpawnOnCharacterKilledComponent>().prefab = grave;
            new GameObject("Gift").AddComponent<AddGemsComponent>().gemsCount = 5;
            nest = new GameObject("Nest");
            new GameObject("Egg1").transform.parent = nest.transform;
            new GameObject("Egg2").transform.parent = nest.transform;
            nest.AddComponent<DestroyWhenNoChildrensComponent>();
        });
        // The lamp was created active, so seeing it off right after the level step shows the
        // activation component switching it off while the area is empty.
        Assert.False(lamp.activeSelf);
        Assert.Equal(5, Gems);

        var worker = Kit.Spawn(CharacterType.MimsWorker, new Vector3(-0.5f, 0f, 0.5f));
        Walk(worker, new Vector3(2.5f, 0f, 0.5f));
        Assert.True(lamp.activeSelf);
        Walk(worker, new Vector3(-2.5f, 0f, -2.5f));
        Assert.False(lamp.activeSelf);

        Walk(worker, new Vector3(-5.5f, 0f, -5.5f));
        Assert.True(worker.CharacterModel.IsDead);
        Assert.Equal(1, Count("Grave"));
        // The grave must stand within 0.1 of where the worker died, compared on the ground plane
        // only.
        Near(Flat(worker.Position), Flat(Found("Grave").position), 0.1f);

        // Object.Destroy removes the egg only at the end of the frame, so one step is needed
        // before the nest sees one child left; Unity's overloaded == reports a destroyed object as
        // null.
        Object.Destroy(nest.transform.GetChild(0).gameObject);
        EngineHost.Step(0.02f);
        Assert.False(nest == null);
        Object.Destroy(nest.transform.GetChild(0).gameObject);
        // After the last egg goes the nest needs a further frame to be destroyed itself, hence
        // three steps here.
        EngineHost.Run(0.06f);
        Assert.True(nest == null);
    }

    [Fact]
    public void StructuresDestroyedInABoxSpawnAtTheirCellsAndActivateTheirWatchers()
    {
        // Both prefabs are built alike; only their identity tells the destroyer and the ruins
        // spawner apart.
        GameObject silo = Silo("Silo"), shrine = Silo("Shrine"), alarm = null;
        Level(() =>
        {
            // Place puts cell (x, z) at x - 7.5 and z - 7.5, so these structures stand at x -5.5,
            // -4.5 and -3.5, all at z -5.5.
            Place(silo, 2, 2);
            Place(silo, 3, 2);
            Place(shrine, 4, 2);
            alarm = new GameObject("Alarm");
            alarm.SetActive(false);
            var watch = new GameObject("Watch").AddComponent<ActivateWhenStructureDestroyedComponent>();
            // Cell (2, 2) holds the first silo, so the alarm depends on that silo being destroyed.
            watch.cellX = watch.cellZ = 2;
            watch.activateObjects.objects = new[] { alarm };
            var ruins = new GameObject("Ruins").AddComponent<SpawnOnStructuresDestroyedComponent>();
            ruins.structuresPrefab = new[] { silo };
            ruins.prefab = EngineHost.CreatePrefab("Ruin");
            ruins.count = 5;
        });
        // An extra step lets the placed structures exist before the destroyer is added.
        EngineHost.Step(0.02f);
        EngineHost.Build(() =>
        {
            // The box centred at x -4.5 with width 3 covers x -6 to -3, all three cells; the
            // assertions show the prefab listed in specifiedPrefabs, the shrine, is the one left
            // standing while both silos go.
            var wreck = new GameObject("Wreck").AddComponent<DestroyStructuresInBoundsComponent>();
            wreck.transform.position = new Vector3(-4.5f, 0f, -5.5f);
            wreck.boundsSize = new Vector3(3f, 1f, 1f);
            wreck.specifiedPrefabs = new[] { shrine };
        });
        EngineHost.Run(0.04f);

        Assert.Equal(0, Structures(silo));
        Assert.Equal(1, Structures(shrine));
        Assert.True(alarm.activeSelf);
        // Sorting by x keeps the comparison independent of the order FindObjectsOfType returns;
        // one ruin is expected at each destroyed silo's x.
        var spots = Object.FindObjectsOfType<Transform>().Where(t => t.name == "Ruin(Clone)").Select(t => t.position.x).OrderBy(x => x);
        Assert.Equal(new[] { -5.5f, -4.5f }, spots);
    }

    [Fact]
    public void AreasCountTheLivingCharactersInsideAndKilledOnesActivateTheirMemorial()
    {
        GameObject lamp = null, memorial = null, bell = EngineHost.CreatePrefab("Bell"), gong = EngineHost.CreatePrefab("Gong");
        Level(() =>
        {
            // The area spans x 1.5 to 4.5 and z -1.5 to 1.5, so both spawn points below fall
            // inside it.
            var area = Area("Area", new Vector3(3f, 0.5f, 0f), new Vector3(3f, 1f, 3f));
            lamp = new GameObject("Lamp");
            var activate = area.gameObject.AddComponent<ActivateWhenCharactersInAreaComponent>();
            activate.trigger = area;
            activate.objectsToSet = new[] { lamp };
            activate.charactersCount = 2;
            var bells = area.gameObject.AddComponent<SpawnObjectWhenCharactersInAreaComponent>();
            bells.trigger = area;
            bells.prefabToSpawn = bell;
            var gongs = area.gameObject.AddComponent<SpawnObjectWhenCharactersInAreaComponent>();
            gongs.trigger = area;
            gongs.prefabToSpawn = gong;
            // The gong spawner only reacts to bears, so the workers must spawn none.
            gongs.targetCharacters.predicates = new[] { new CharacterPredicate { characterTypes = new[] { CharacterType.Bear } } };
        });
        var first = Kit.Spawn(CharacterType.MimsWorker, new Vector3(2.5f, 0f, 0.5f));
        EngineHost.Step(0.02f);
        // One worker inside is below the count of 2 the lamp needs.
        Assert.False(lamp.activeSelf);
        var second = Kit.Spawn(CharacterType.MimsWorker, new Vector3(3.5f, 0f, -0.5f));
        EngineHost.Build(() =>
        {
            memorial = new GameObject("Memorial");
            memorial.SetActive(false);
            var watch = new GameObject("Watch").AddComponent<ActivateWhenCharactersKilledComponent>();
            // The watcher searches within 2 of the area's centre (3, 0.5, 0); both workers stand
            // within about 0.9 of it.
            watch.searchingPositions = new[] { GameObject.Find("Area").transform };
            watch.searchRange = 2f;
            watch.objectsToSet = new[] { memorial };
        });
        EngineHost.Step(0.02f);
        Assert.True(lamp.activeSelf);
        // Two bells, one for each worker that entered.
        Assert.Equal(2, Count("Bell"));
        Assert.Equal(0, Count("Gong"));

        // Zero health kills the worker; 1.5 s gives the engine time to destroy it.
        first.CharacterModel.Health = 0f;
        EngineHost.Run(1.5f);
        Assert.True(first.IsDestroyed);
        // With one living worker left the count drops below 2 and the lamp goes off again.
        Assert.False(lamp.activeSelf);
        Assert.Equal(3, Count("Bell"));
        // The memorial stays off after one death and comes on after the second.
        Assert.False(memorial.activeSelf);
        second.CharacterModel.Health = 0f;
        EngineHost.Run(1.5f);
        Assert.True(memorial.activeSelf);
    }

    [Fact]
    public void CountsGemsAndNamedConditionsActivateTheirObjects()
    {
        GameObject crowd = null, treasure = null, door = null;
        Level(() =>
        {
            crowd = Inactive("Crowd");
            var count = new GameObject("Count").AddComponent<ActivateOnCharactersCountComponent>();
            count.activate.objects = new[] { crowd };
            count.targetCharactersCount = 2;
            var creator = new GameObject("Creator").AddComponent<GenerateCharacterComponent>();
            creator.characterType = CharacterType.MimsWorker;
            creator.healthRatio = 0.5f;

            treasure = Inactive("Treasure");
            new GameObject("Gift").AddComponent<AddGemsComponent>().gemsCount = 12;
            new GameObject("Gems").AddComponent<ActivateOnGemsCountComponent>().activateObjects.objects = new[] { treasure };
            new GameObject("Tribute").AddComponent<ChangeResourcesOnDestroyComponent>().gemsChangeCount = -2;

            door = Inactive("Door");
            var named = new GameObject("Named").AddComponent<ActivateOnNamedConditionComponent>();
            named.conditionName = "open";
            named.targetObjects.objects = new[] { door };
        });
        EngineHost.Step(0.02f);
        // Exactly one character exists after load, the one the creator generated, at half its
        // maximum health as set by healthRatio 0.5.
        var first = GameRoot.Instance.ObjectsManager.CharactersManager.GetCharacters(c => true).Single();
        Assert.Equal(first.CharacterModel.MaxHealth * 0.5f, first.CharacterModel.Health);
        Assert.False(crowd.activeSelf);
        Kit.Spawn(CharacterType.MimsWorker, new Vector3(2.5f, 0f, 0.5f));
        EngineHost.Step(0.02f);
        // The spawned worker brings the count to the target of 2.
        Assert.True(crowd.activeSelf);

        Assert.False(treasure.activeSelf);
        Object.Destroy(GameObject.Find("Tribute"));
        EngineHost.Step(0.02f);
        // Destroying the tribute applies its -2: 12 gifted gems become 10.
        Assert.Equal(10, Gems);
        Assert.True(treasure.activeSelf);

        // The condition name is matched by case: "Open" leaves the door shut and "open" opens it.
        EngineHost.Build(() => new GameObject("Opener").AddComponent<InvokeNamedConditionMessageComponent>().namedConditionName = "Open");
        EngineHost.Step(0.02f);
        Assert.False(door.activeSelf);
        EngineHost.Build(() => new GameObject("Opener").AddComponent<InvokeNamedConditionMessageComponent>().namedConditionName = "open");
        EngineHost.Step(0.02f);
        Assert.True(door.activeSelf);
    }

    [Fact]
    public void MissingCharactersAreGeneratedAtThePaceOfTheCurve()
    {
        Level(() =>
        {
            var nursery = new GameObject("Nursery").AddComponent<GenerateCharactersWhenMissingComponent>();
            nursery.transform.position = new Vector3(0.5f, 0f, 0.5f);
            nursery.characterType = CharacterType.MimsWorker;
            // The curve runs from 4 at time 0 down to 0.5 at time 4, and zero deviation keeps the
            // times exact.
            nursery.refreshIntervalTime = AnimationCurve.Linear(0f, 4f, 4f, 0.5f);
            nursery.refreshIntervalDeviation = 0f;
            nursery.maxCharactersOfTypeCount = 3;
        });
        var characters = GameRoot.Instance.ObjectsManager.CharactersManager;
        // The first wait is the curve's starting 4 s, so one worker exists at 4.2 s; by then the
        // interval is near 0.5, so two more follow within 1.5 s, stopping at the maximum of 3.
        EngineHost.Run(4.2f);
        Assert.Single(characters.GetCharacters(c => true));
        EngineHost.Run(1.5f);
        var workers = characters.GetCharacters(c => true);
        Assert.Equal(3, workers.Count);

        // A killed worker is replaced within 2 s, keeping three living ones.
        workers[0].CharacterModel.Health = 0f;
        EngineHost.Run(2f);
        Assert.Equal(3, characters.GetCharacters(c => !c.IsDestroyed).Count);
    }

    [Fact]
    public void ChangersReplaceCharactersInRangeDyingOrEnteringWithTheirPrefab()
    {
        Level(() =>
        {
            var ghosts = new GameObject("Ghosts").AddComponent<ChangeCharacterOnCharacterDiesComponent>();
            ghosts.changeIntoThisPrefab = EngineHost.CreatePrefab("Ghost");
            ghosts.changeEffect = EngineHost.CreatePrefab("Mist");
            var area = Area("Pool", new Vector3(5f, 0.5f, 5f), new Vector3(2f, 1f, 2f));
            var frogs = area.gameObject.AddComponent<ChangeCharactersOnEnteringAreaComponent>();
            frogs.trigger = area;
            frogs.changeIntoThisPrefab = EngineHost.CreatePrefab("Frog");
            frogs.changeEffect = EngineHost.CreatePrefab("Splash");
            frogs.killBeforeChange = false;
        });
        // The near worker at (-2.5, -2.5) is about 0.71 from the stones at (-3, -3), inside range
        // 1; the bather stands in the pool, which spans x and z 4 to 6.
        var near = Kit.Spawn(CharacterType.MimsWorker, new Vector3(-2.5f, 0f, -2.5f));
        var dying = Kit.Spawn(CharacterType.MimsWorker, new Vector3(-5.5f, 0f, 4.5f));
        var bather = Kit.Spawn(CharacterType.MimsWorker, new Vector3(4.5f, 0f, 4.5f));
        EngineHost.Step(0.02f);
        // The range changer is added only after the workers exist and have stepped once.
        EngineHost.Build(() =>
        {
            var stones = new GameObject("Stones").AddComponent<ChangeCharactersInRangeComponent>();
            stones.transform.position = new Vector3(-3f, 0f, -3f);
            stones.range = 1f;
            stones.changeIntoThisPrefab = EngineHost.CreatePrefab("Statue");
            stones.changeEffect = EngineHost.CreatePrefab("Dust");
        });
        dying.CharacterModel.Health = 0f;
        EngineHost.Run(0.04f);
        // Two steps after it is added, the dust effect appears at the near worker's position.
        Near(near.Position, GameObject.Find("Dust(Clone)").transform.position);
        EngineHost.Run(0.6f);

        Assert.True(near.IsDestroyed && dying.IsDestroyed && bather.IsDestroyed);
        // Each replacement prefab is expected at the spot of its own change effect.
        Near(Found("Dust").position, Found("Statue").position);
        Near(Found("Mist").position, Found("Ghost").position);
        Near(Found("Splash").position, Found("Frog").position);
        // The range changer removes its own object once it has done its work.
        Assert.Null(GameObject.Find("Stones"));
    }

    [Fact]
    public void DestroyersRemoveWhatTouchesWhatTheyWatchAndWhatHasFaded()
    {
        Rigidbody crate = null, lost = null;
        GameObject nest = null, clock = null, ghost = null, dance = null;
        Level(() =>
        {
            var spikes = new GameObject("Spikes");
            spikes.transform.position = new Vector3(-5f, 0.5f, 5f);
            spikes.AddComponent<BoxCollider>();
            spikes.AddComponent<DestroyOnTouchComponent>();
            // Dropped from y 2, the crate falls onto the spikes' default unit box at (-5, 0.5, 5)
            // and is destroyed on touch.
            crate = Crate("Crate", new Vector3(-5f, 2f, 5f));
            var edge = Area("Edge", new Vector3(5f, 0.5f, 5f), Vector3.one);
            edge.gameObject.AddComponent<GameBoundaryComponent>();
            // The second crate falls into the unit-sized boundary area at (5, 0.5, 5).
            lost = Crate("Lost", new Vector3(5f, 2f, 5f));

            nest = new GameObject("Nest");
            new GameObject("Egg").transform.parent = nest.transform;
            new GameObject("Chick").transform.parent = nest.transform;
            nest.AddComponent<DestroyWhenChildDestroyedComponent>();
            clock = new GameObject("Clock");
            var timer = clock.AddComponent<DestroyGameObjectsComponent>();
            timer.targets = new[] { clock.transform };
            // The clock removes itself after 0.5 s: alive at 0.4 s, gone by 0.8 s.
            timer.time = 0.5f;

            ghost = new GameObject("Ghost");
            // A white material starts alpha at 1, so the fade can be read off
            // sharedMaterial.color.a.
            ghost.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { color = Color.white };
            var fade = ghost.AddComponent<FadeAndDestroyObjectComponent>();
            // Alpha falls linearly from 1 to 0 over 1 s; at 0.4 s it is about 0.6, inside the 0.5
            // to 0.7 range checked below.
            fade.fadeCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
            fade.prefabOnComplete = EngineHost.CreatePrefab("Ashes");
            dance = new GameObject("Dance");
            var animation = dance.AddComponent<Animation>();
            // A 0.7 s clip played once: still there at 0.4 s, destroyed by 0.8 s.
            animation.clip = Kit.Clip("dance", 0.7f);
            animation.clip.wrapMode = WrapMode.Once;
            dance.AddComponent<DestroyOnAnimationCompletedComponent>();
        });
        // Destroying one child removes the nest within the first 0.4 s run, unlike the no-children
        // nest that waits for all of them.
        Object.Destroy(nest.transform.GetChild(0).gameObject);
        EngineHost.Run(0.4f);
        Assert.True(crate == null && lost == null && nest == null);
        Assert.False(clock == null || dance == null);
        Assert.InRange(ghost.GetComponent<Renderer>().sharedMaterial.color.a, 0.5f, 0.7f);
        EngineHost.Run(0.4f);
        Assert.True(clock == null && dance == null);
        EngineHost.Run(0.3f);
        // At 1.1 s the fade is past its 1 s curve, so the ghost is gone and its ashes prefab has
        // appeared.
        Assert.True(ghost == null);
        Assert.NotNull(GameObject.Find("Ashes(Clone)"));
    }

    [Fact]
    public void ClickingLeversActivatesObjectsOnceEveryLeverWasUsed()
    {
        GameObject gate = null, light = null, dark = null;
        PerformActionOnColliderListenerComponent left = null, right = null;
        Level(() =>
        {
            left = Lever("Left", new Vector3(-2f, 0.5f, -2f));
            right = Lever("Right", new Vector3(2f, 0.5f, -2f));
            gate = Inactive("Gate");
            var both = new GameObject("Both").AddComponent<ActivateOnPerformingActionOnColliders>();
            both.observedColliders = new[] { left, right };
            both.toggleOnAction = true;
            both.objectsToActivate.objects = new[] { gate };
            light = Inactive("Light");
            dark = new GameObject("Dark");
            var one = new GameObject("One").AddComponent<SetObjectsActivationWhenPerformingActionOnCollider>();
            one.observedCollider = left;
            one.objectsToActivate.objects = new[] { light };
            one.objectsToDeactivate.objects = new[] { dark };
        });
        Kit.Click(left.transform.position);
        // The left lever alone switches its own listener's objects, but the gate needs both
        // levers.
        Assert.True(light.activeSelf && !dark.activeSelf && !gate.activeSelf);
        // A click between the levers hits neither, so the gate stays shut.
        Kit.Click(new Vector3(0f, 0f, -2f));
        Assert.False(gate.activeSelf);
        Kit.Click(right.transform.position);
        Assert.True(gate.activeSelf);
    }

    [Fact]
    public void TimedSpawnersKeepTheirPaceAndLimits()
    {
        Level(() =>
        {
            var drip = new GameObject("Drip").AddComponent<SpawnGameObjectComponent>();
            drip.spawnPrefab = EngineHost.CreatePrefab("Drop");
            drip.baseTimeToSpawn = 0.5f;
            // One drop every 0.5 s up to 3, after which the spawner destroys its object.
            drip.periodic = drip.limitedSpawn = drip.destroyAfterSpawn = true;
            drip.maxSpawnCount = 3;
            var flock = new GameObject("Flock").AddComponent<SpawnGameObjectsByCurvesComponent>();
            flock.prefab = EngineHost.CreatePrefab("Bird");
            // Flat curves give a 1 s interval and 2 birds each time, spawned 0.2 s apart.
            flock.spawnIntervalTime = AnimationCurve.Linear(0f, 1f, 1f, 1f);
            flock.spawnCount = AnimationCurve.Linear(0f, 2f, 1f, 2f);
            flock.intervalDeviation = 0f;
            flock.singleObjectSpawnIntervalTime = 0.2f;
            var zone = new GameObject("Garden").AddComponent<BoxZoneComponent>();
            zone.transform.position = new Vector3(4f, 0f, 4f);
            // A 2 by 2 zone centred at (4, 4) covers x and z 3 to 5; sprouts are expected only at
            // its four cell centres.
            zone.size = new Vector3(2f, 0f, 2f);
            var seeds = zone.gameObject.AddComponent<SpawnGameObjectInsideZoneComponent>();
            seeds.zone = zone;
            seeds.spawnPrefab = EngineHost.CreatePrefab("Sprout");
            seeds.baseTimeToSpawn = 0.25f;
            seeds.periodic = true;
            var later = new GameObject("Later").AddComponent<SpawnGameObjectAsGameEventComponent>();
            later.prefab = EngineHost.CreatePrefab("Visitor");
            later.spawnAsgameEventType = GameEventType.Pests;
            // The game-event spawner fires once after 1 s and removes its object.
            later.timeToActivate = 1f;
        });
        EngineHost.Run(1.1f);
        // By 1.1 s drops have come at 0.5 and 1.0; the third follows by 1.6 s.
        Assert.Equal(2, Count("Drop"));
        Assert.Equal(1, Count("Visitor"));
        Assert.Null(GameObject.Find("Later"));
        EngineHost.Run(0.5f);
        Assert.Equal(3, Count("Drop"));
        Assert.Equal(2, Count("Bird"));
        EngineHost.Run(0.5f);
        // By 2.1 s the drip object is gone and no fourth drop appeared.
        Assert.Null(GameObject.Find("Drip"));
        Assert.Equal(3, Count("Drop"));
        var sprouts = Object.FindObjectsOfType<Transform>().Where(t => t.name == "Sprout(Clone)").ToList();
        // One sprout every 0.25 s gives 8 by 2.1 s.
        Assert.Equal(8, sprouts.Count);
        Assert.All(sprouts, t => Assert.Contains(Flat(t.position), new[] { new Vector3(3.5f, 0f, 3.5f), new Vector3(4.5f, 0f, 3.5f), new Vector3(3.5f, 0f, 4.5f), new Vector3(4.5f, 0f, 4.5f) }));
    }

    [Fact]
    public void ScatteringSpawnersFillTheirRegionOncePerCell()
    {
        // A silo-style prefab serves as the plant so that planted bushes count as player
        // structures.
        GameObject plant = Silo("Bush");
        Transform pillar = null;
        Level(() =>
        {
            var field = new GameObject("Field").AddComponent<PolyLineComponent>();
            // The square spans x and z -6 to -2, 16 whole cells; despite density 2 the test
            // expects 16 distinct pebble positions, one per cell, each strictly inside.
            field.positions = new[] { new Vector3(-6f, 0f, -6f), new Vector3(-2f, 0f, -6f), new Vector3(-2f, 0f, -2f), new Vector3(-6f, 0f, -2f) };
            var stones = field.gameObject.AddComponent<GenerateObjectsInsidePolylineComponent>();
            stones.polyLine = field;
            stones.density = 2f;
            stones.objectsPrefabs = new[] { new GenerateObjectsInsidePolylineComponent.ObjectToSpawn { prefab = EngineHost.CreatePrefab("Pebble") } };

            var rain = new GameObject("Rain").AddComponent<GlobalObjectsSpawnComponent>();
            rain.prefab = EngineHost.CreatePrefab("Puddle");
            rain.objectRange = 4f;
            rain.positionByRangeDeviation = 0f;
            // Zero deviation and a 0.1 s interval; after 3 s the test expects 16 puddles and the
            // rain object removed.
            rain.timeToSpawnNewObject = 0.1f;

            var gardener = new GameObject("Gardener").AddComponent<GlobalPlantingComponent>();
            gardener.plantPrefab = plant;
            gardener.plantingEffect = EngineHost.CreatePrefab("Leaves");
            gardener.minPlantsCount = 2;
            // Between 2 and 3 plants; the test expects exactly 2 planted, each with a leaves
            // effect, and the gardener removed.
            gardener.maxPlantsCount = 3;

            var pick = new GameObject("Pick").AddComponent<SpawnRandomGameObjectComponent>();
            // The zero-weight entry must never be chosen.
            pick.spawnableObjects = new[]
            {
                new SpawnRandomGameObjectComponent.GameObjectToSpawnData { prefab = EngineHost.CreatePrefab("Never"), probabilityWeight = 0f },
                new SpawnRandomGameObjectComponent.GameObjectToSpawnData { prefab = EngineHost.CreatePrefab("Always") }
            };
            pillar = new GameObject("Pillar").transform;
            pillar.position = new Vector3(1f, 2f, 3f);
            var statue = new GameObject("Statue").AddComponent<SpawnAtRandomTransformComponent>();
            statue.transforms = new[] { pillar };
            statue.prefab = EngineHost.CreatePrefab("Bust");
        });
        var pebbles = Object.FindObjectsOfType<Transform>().Where(t => t.name == "Pebble(Clone)").Select(t => Flat(t.position)).ToList();
        Assert.Equal(16, pebbles.Distinct().Count());
        Assert.All(pebbles, p => Assert.True(p.x > -6f && p.x < -2f && p.z > -6f && p.z < -2f));
        Assert.Equal(1, Count("Always"));
        Assert.Equal(0, Count("Never"));
        // The bust is expected at exactly the only listed transform's position.
        Assert.Equal(pillar.position, GameObject.Find("Bust(Clone)").transform.position);

        EngineHost.Run(3f);
        Assert.Equal(16, Count("Puddle"));
        Assert.Null(GameObject.Find("Rain"));
        Assert.Equal(2, Count("Leaves"));
        Assert.Equal(2, Structures(plant));
        Assert.Null(GameObject.Find("Gardener"));
    }

    [Fact]
    public void APolylineCuttingThroughCellsFillsItsLastRowAndColumnToo()
    {
        Level(() =>
        {
            var field = new GameObject("Field").AddComponent<PolyLineComponent>();
            // The shape covers x -6 to -3.2 and z -6 to -2.2; with partial cells counted that is 3
            // columns by 4 rows, 12 pebbles.
            field.positions = new[] { new Vector3(-6f, 0f, -6f), new Vector3(-3.2f, 0f, -6f), new Vector3(-3.2f, 0f, -2.2f), new Vector3(-6f, 0f, -2.2f) };
            var stones = field.gameObject.AddComponent<GenerateObjectsInsidePolylineComponent>();
            stones.polyLine = field;
            stones.objectsPrefabs = new[] { new GenerateObjectsInsidePolylineComponent.ObjectToSpawn { prefab = EngineHost.CreatePrefab("Pebble") } };
        });

        Assert.Equal(12, Count("Pebble"));
    }

    [Fact]
    public void ARandomChangerTurnsItsTargetAndGoesQuietlyWithoutOne()
    {
        Level(() => { });
        var worker = Kit.Spawn(CharacterType.MimsWorker, EconomyKit.At(4, 4));
        var potion = EngineHost.CreatePrefab("Potion");
        EngineHost.Build(() =>
        {
            // One changer per type: nothing matches the rabbit changer, while the worker changer
            // has one target.
            foreach (var type in new[] { CharacterType.Rabbit, CharacterType.MimsWorker })
            {
                var changer = new GameObject("Change" + type).AddComponent<ChangeRandomCharacterComponent>();
                changer.targetPredicate = new CharacterPredicatesCollection { predicates = new[] { new CharacterPredicate { characterTypes = new[] { type } } } };
                changer.changeIntoThisPrefab = potion;
                changer.changeEffect = EngineHost.CreatePrefab("Sparkle");
            }
        });
        EngineHost.Run(1f);

        // With no rabbit to change, that changer's object is gone after 1 s.
        Assert.Null(GameObject.Find("ChangeRabbit"));
        // The worker is destroyed and replaced by the single potion copy.
        Assert.True(worker.IsDestroyed);
        Assert.Equal(1, Count("Potion"));
    }

    [Fact]
    public void SetComponentsSwitchObjectsLightsParticlesScaleAndUpgrades()
    {
        GameObject on = null, off = null, sign = null;
        Light lamp = null;
        ParticleSystem smoke = null, steam = null, sparks = null;
        Transform balloon = null;
        Level(() =>
        {
            on = Inactive("On");
            off = new GameObject("Off");
            var show = new GameObject("Show").AddComponent<SetActiveComponent>();
            show.gameObjects = new[] { on };
            var hide = new GameObject("Hide").AddComponent<SetActiveComponent>();
            hide.gameObjects = new[] { off };
            hide.activeState = false;

            lamp = new GameObject("Lamp").AddComponent<Light>();
            lamp.gameObject.AddComponent<SetLightIntensityByTimeComponent>();
            smoke = new GameObject("Smoke").AddComponent<ParticleSystem>();
            steam = new GameObject("Steam").AddComponent<ParticleSystem>();
            steam.transform.parent = smoke.transform;
            // recursive makes the child steam system take the same settings as smoke, as the
            // paired values checked below show.
            smoke.gameObject.AddComponent<SetParticleEmmisonComponent>().recursive = true;
            var slow = smoke.gameObject.AddComponent<SetParticlePlaybackSpeedComponent>();
            slow.playbackSpeed = 0.5f;
            slow.recursive = true;
            sparks = new GameObject("Sparks").AddComponent<ParticleSystem>();
            var quiet = sparks.gameObject.AddComponent<SetParticleEmmisonComponent>();
            // An absolute emission of 0 is expected to switch emission off rather than set a rate.
            quiet.emmisionAsRatio = false;
            quiet.emmisionValue = 0f;
            balloon = new GameObject("Balloon").transform;
            balloon.gameObject.AddComponent<SetTransformScaleByTimeComponent>().scaleY = false;

            new GameObject("Upgrade").AddComponent<SetUpgradeComponent>().upgradeName = TechnologyName.SkillFruitFreeze;
            // The button sits on the characters layer and gets a collider, so a click at its
            // position reaches it.
            var button = new GameObject("Button") { layer = Kit.CharactersLayer }.AddComponent<PushableButtonComponent>();
            button.transform.position = new Vector3(0f, 0.5f, -4f);
            button.gameObject.AddComponent<BoxCollider>();
            button.normalState = new GameObject("Up").transform;
            button.pushedState = new GameObject("Down").transform;
            sign = Inactive("Sign");
            var pushed = new GameObject("Pushed").AddComponent<SetActiveOnPushButtonComponent>();
            pushed.pushableButton = button;
            pushed.target = sign;
        });
        // 0.48 s is 24 steps; the lamp's intensity and the balloon's x scale are expected near 0.5
        // by then.
        EngineHost.Run(0.48f);
        Assert.True(on.activeSelf && !off.activeSelf && !sign.activeSelf);
        Assert.InRange(lamp.intensity, 0.45f, 0.55f);
        Assert.Equal(new[] { 20f, 20f, 0.5f, 0.5f }, new[] { smoke.emissionRate, steam.emissionRate, smoke.playbackSpeed, steam.playbackSpeed });
        Assert.False(sparks.enableEmission);
        Assert.InRange(balloon.localScale.x, 0.45f, 0.55f);
        // scaleY false leaves the y scale at its starting 1.
        Assert.Equal(1f, balloon.localScale.y);
        Assert.True(GameRoot.Instance.UpgradesManager.GetUpgrade(TechnologyName.SkillFruitFreeze).IsUpgraded);

        Kit.Click(new Vector3(0f, 0.5f, -4f));
        Assert.True(sign.activeSelf);
    }

    [Fact]
    public void LinksCarryAnObjectUntilItGoesAndLetGoOfWhatIsDestroyed()
    {
        CollectibleObjectComponent stone = null;
        // The porter prefab is set up before the level so each spawned worker carries the wrap
        // prefab with its 0.2 s fade clips.
        GameObject basket = null, balloon = null, porter = Kit.Character(CharacterType.MimsWorker, AIType.Worker);
        var wrap = porter.GetComponent<AnimalModelComponent>().collectPrefab = EngineHost.CreatePrefab("Wrap");
        wrap.AddComponent<Animation>();
        wrap.AddComponent<WrappingForceComponent>().fadeIn = Kit.Clip("fadeIn", 0.2f);
        wrap.GetComponent<WrappingForceComponent>().fadeOut = Kit.Clip("fadeOut", 0.2f);
        Level(() =>
        {
            var rock = Crate("Stone", new Vector3(1.5f, 0.25f, 0.5f));
            stone = rock.gameObject.AddComponent<CollectibleObjectComponent>();
            stone.collectibleType = CollectibleType.Rock;
            basket = new GameObject("Basket");
            balloon = new GameObject("Balloon");
            balloon.transform.parent = basket.transform;
            balloon.AddComponent<DetachFromParentComponent>();
        }, porter);
        // The balloon has detached from the basket by the time the level is up, so destroying the
        // basket below leaves it in place.
        Assert.Null(balloon.transform.parent);
        Object.Destroy(basket);
        var worker = Kit.Spawn(CharacterType.MimsWorker, new Vector3(0.5f, 0f, 0.5f));
        EngineHost.Step(0.02f);
        // Attaching the stone straight through the AI skips the collect order; the returned
        // junction must stay the stone's junction after 3 s.
        var junction = ((ICollectObjectAI)worker.AgentAI).AttachCollectedObject(stone.CollectibleObject);
        var carry = worker.AgentRoot.GetComponent<CarryLinkComponent>();
        EngineHost.Run(3f);
        Assert.False(balloon == null);
        Assert.Same(junction, stone.CollectibleObject.CollectibleJunction);
        // The carried stone rides 1.3 to 1.7 above ground within 1.2 of the worker, with the wrap
        // effect at its position.
        Assert.InRange(stone.transform.position.y, 1.3f, 1.7f);
        Assert.InRange(Flat(stone.transform.position - worker.Position).magnitude, 0f, 1.2f);
        Near(stone.transform.position, Found("Wrap").position);

        stone.CollectibleObject.Destroy();
        // Destroying the collectible detaches the body at once, before any step runs.
        Assert.False(carry.IsChildBodyAttached);
        EngineHost.Run(0.5f);
        // 0.5 s covers the wrap's 0.2 s fade out, after which no wrap copy remains.
        Assert.Equal(0, Count("Wrap"));
        var menu = (IDestroyed)worker.AgentRoot.GetComponent<CharacterOrdersMenuModelProviderComponent>().OrdersMenuModelProvider;
        worker.CharacterModel.Health = 0f;
        EngineHost.Run(1.5f);
        // The worker's orders-menu provider is destroyed along with the dead worker.
        Assert.True(menu.IsDestroyed);
    }

    [Fact]
    public void AddersFillUpToTheSpaceAndTheFreeModeDataChoosesWhatIsOn()
    {
        GameObject free = null, story = null, survival = null, grave = EngineHost.CreatePrefab("Grave");
        EngineHost.RegisterLevel("free", () =>
        {
            ExampleLevel.Build();
            Kit.Characters(Kit.Character(CharacterType.MimsWorker, AIType.Worker));
            Place(Silo("Silo"), 2, 2);
            new GameObject("Harvest").AddComponent<AddBioMassComponent>().bioMass = 25;
            free = Inactive("Free");
            story = new GameObject("Story");
            var mode = new GameObject("Mode").AddComponent<ActivateOnFreeGameModeDataPresenceComponent>();
            mode.activateOnFreeGameModeDataPresent.objects = new[] { free };
            mode.deactivateOnFreeGameModeDataPresent.objects = new[] { story };
            survival = Inactive("Survival");
            new GameObject("Type").AddComponent<ActivateOnFreeGameModeGameTypeComponent>().activate.objects = new[] { survival };
            var graves = new GameObject("Graveyard").AddComponent<SpawnOnCharacterDestroyedComponent>();
            graves.prefab = grave;
            graves.transform.position = new Vector3(5f, 0f, 5f);
        });
        // Loading with FreeGameModeData switches on the free-mode objects and off the story one;
        // GameType "SurvivalEasy" is what the type watcher responds to.
        LevelLoader.LoadLevel("free", new FreeGameModeData { GameType = "SurvivalEasy" });
        EngineHost.Run(0.04f);
        var bioMass = GameRoot.Instance.ResourcesManager.BioMassStorageManager;
        // The 25 bio mass fill the storage only up to its capacity, which the silo makes greater
        // than 0 and below 25, so current equals maximum.
        Assert.True(bioMass.MaxAmmount.Value > 0 && bioMass.MaxAmmount.Value < 25);
        Assert.Equal(bioMass.MaxAmmount.Value, bioMass.CurrentAmmount.Value);
        Assert.True(free.activeSelf && !story.activeSelf && survival.activeSelf);

        var worker = Kit.Spawn(CharacterType.MimsWorker, new Vector3(0.5f, 0f, 0.5f));
        EngineHost.Step(0.02f);
        EngineHost.Build(() =>
        {
            var hats = new GameObject("Hats").AddComponent<AddObjectToCharactersComponent>();
            hats.prefab = EngineHost.CreatePrefab("Hat");
            // With random time 0.2 no hat exists at 0.1 s, and by 0.3 s one sits under the
            // worker's root.
            hats.randomTime = 0.2f;
        });
        EngineHost.Run(0.1f);
        Assert.Equal(0, Count("Hat"));
        EngineHost.Run(0.2f);
        Assert.Same(worker.AgentRoot.transform, Found("Hat").parent);
        worker.CharacterModel.Health = 0f;
        EngineHost.Run(1.5f);
        // The grave appears at the graveyard object's own position, not where the worker died.
        Assert.Equal(new Vector3(5f, 0f, 5f), Found("Grave").position);
    }

    [Fact]
    public void ASwitchedOnDezintegratorFadesItsStackOnTheElementsOwnMaterials()
    {
        var dissolve = new Shader();
        var shared = new Material(new Shader()) { color = Color.red };
        var plainShader = shared.shader;
        GameObject bare = null, faded = null, other = null;
        Level(() =>
        {
            bare = new GameObject("Bare");
            faded = new GameObject("Faded");
            faded.AddComponent<MeshRenderer>().sharedMaterial = shared;
            other = new GameObject("Other");
            other.AddComponent<MeshRenderer>().sharedMaterial = shared;
            var dezintegrator = new GameObject("Dezintegrator").AddComponent<DezintegratorComponent>();
            dezintegrator.dezintgrationStack = new[]
            {
                new DezintegratorComponent.DesintegrationElement { obj = bare }, new DezintegratorComponent.DesintegrationElement { obj = faded }
            };
            // A 2 s stack time and a 1 s charge clip; at 1.5 s the first element is gone and the
            // second is mid-fade.
            dezintegrator.timeToDezintegrateStack = 2f;
            dezintegrator.energyAccumulationAnimationModel = dezintegrator.gameObject.AddComponent<Animation>();
            dezintegrator.energyAccumulationAnimationClip = Kit.Clip("charge", 1f);
            dezintegrator.disintegrationShader = dissolve;
            dezintegrator.disintegrationEffectMaterialPrefab = new Material(dissolve);
            var on = new GameObject("On").AddComponent<SetDezintegratorIsWorkingComponent>();
            on.dezintegratorToSet = dezintegrator;
            on.isWorking = true;
        });
        EngineHost.Run(1.5f);

        Assert.True(bare == null);
        // The faded element now has its own material with the dissolve shader, while the shared
        // material and the other renderer keep their original shader, colour and material.
        var own = faded.GetComponent<MeshRenderer>().sharedMaterial;
        Assert.Same(dissolve, own.shader);
        Assert.InRange(own.color.a, 0.1f, 0.9f);
        Assert.Same(plainShader, shared.shader);
        Assert.Equal(Color.red, shared.color);
        Assert.Same(shared, other.GetComponent<MeshRenderer>().sharedMaterial);
    }

    /// <summary>
    /// Characters layer plus a box collider let a click at the lever's position reach its listener.
    /// </summary>
    private static PerformActionOnColliderListenerComponent Lever(string name, Vector3 position)
    {
        var lever = new GameObject(name) { layer = Kit.CharactersLayer };
        lever.transform.position = position;
        lever.AddComponent<BoxCollider>();
        return lever.AddComponent<PerformActionOnColliderListenerComponent>();
    }

    /// <summary>
    /// Unity names each instantiated copy with a "(Clone)" suffix; if none exists, Find returns
    /// null and reading transform throws.
    /// </summary>
    private static Transform Found(string prefabName)
    {
        return GameObject.Find(prefabName + "(Clone)").transform;
    }
}
