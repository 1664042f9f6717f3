/*
 * Exercises environment, force and disaster components in the example level. Scenes are built
 * through Level or EngineHost.Build callbacks, simulated time is advanced, and the tests assert
 * body positions and velocities, character health and locomotion, and which objects were spawned
 * or destroyed. Scene pieces come from helpers imported statically from ScriptingKit, plus local
 * builders at the end for meteors, a collector, fruit and vector-field samples. Several tests are
 * staged scenarios in which each step starts from the state the previous one left, so reordering
 * steps changes what is measured.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static ScriptingKit;

/// <summary>
/// Forces, environment and disasters: wind, vector fields and forces, and the hazards that act
/// on what is in their reach.
/// </summary>
public class ForcesTests : GameTest
{
    [Fact]
    public void WindTurnsAVortexSwirlsAMeteorHitsAndAFireBurnsUntilRainPutsItOut()
    {
        Rigidbody crate = null;
        Level(() =>
        {
            var wind = new GameObject("Wind").AddComponent<SetWindSpeedComponent>();
            wind.minWindSpeed = 1f;
            wind.maxWindSpeed = 2f;
            var vortex = new GameObject("Vortex").AddComponent<VortexVectorFieldComponent>();
            vortex.transform.position = new Vector3(-4f, 0f, -4f);
            // Zeroing the vertical and inside coefficients leaves the vortex only swirling the
            // crate horizontally.
            vortex.verticalValueCoefByHeightRatio = AnimationCurve.Linear(0f, 0f, 1f, 0f);
            vortex.insideValueCoefByHeightRatio = AnimationCurve.Linear(0f, 0f, 1f, 0f);
            var mover = vortex.gameObject.AddComponent<MoveBodyInVectorFieldComponent>();
            mover.vectorField = vortex;
            mover.triggerComponent = Area("VortexArea", new Vector3(-4f, 2.5f, -4f), new Vector3(10f, 5f, 10f));
            crate = Crate("Crate", new Vector3(-2f, 0.25f, -4f));
        });
        var wind = GameRoot.Instance.EnvironmentManager.WindVelocity;
        var speeds = new List<float>();
        // Wind magnitude is sampled once per simulated second for 60 seconds.
        for (int i = 0; i < 60; i++)
        {
            EngineHost.Run(1f, 0.1f);
            speeds.Add(wind.Value.magnitude);
            // After four seconds the crate, which started 2 units along +x from the vortex centre,
            // must have swung at least 60° around it while staying 1.5 to 3 units away.
            if (i == 3)
            {
                var offset = Flat(crate.position - new Vector3(-4f, 0f, -4f));
                Assert.InRange(Vector3.Angle(Vector3.right, offset), 60f, 180f);
                Assert.InRange(offset.magnitude, 1.5f, 3f);
            }
        }
        // The wind must stay within its min/max speed and must actually vary, by more than 0.1
        // across the samples.
        Assert.All(speeds, s => Assert.InRange(s, 1f, 2f));
        Assert.True(speeds.Max() - speeds.Min() > 0.1f);

        var worker = Kit.Spawn(CharacterType.MimsWorker, new Vector3(5.5f, 0f, -3.5f));
        float full = worker.CharacterModel.Health;
        EngineHost.Build(() =>
        {
            // A zero area radius, a spawn point 20 units straight up and zero precision drop one
            // meteor exactly on (4.5, 0, -3.5). That is 1 unit from the worker and inside the
            // blast's 4-unit range, so the worker is hurt but left with at least 1 health.
            var shower = new GameObject("Shower").AddComponent<MeteorShowerComponent>();
            shower.transform.position = new Vector3(4.5f, 0f, -3.5f);
            shower.duration = 0.01f;
            shower.flightDuration = 1f;
            shower.meteorPrefab = Meteor();
            shower.areaRadius = 0f;
            shower.spawnRelativePosition = new Vector3(0f, 20f, 0f);
            shower.spawnRelativePositionPrecision = Vector3.zero;
        });
        EngineHost.Run(1.5f);
        Assert.InRange(worker.CharacterModel.Health, 1f, full - 1f);
        Assert.Null(GameObject.Find("Meteor(Clone)"));

        float hit = worker.CharacterModel.Health;
        EngineHost.Build(() =>
        {
            // The fire's trigger box is centred on the worker, so damage starts at once.
            var flames = Area("Fire", worker.Position + Vector3.up * 0.5f, new Vector3(2f, 1f, 2f));
            var fire = flames.gameObject.AddComponent<FireComponent>();
            fire.damagePerSecond = 5f;
            fire.fireTrigger = flames;
        });
        EngineHost.Run(2f);
        Assert.True(worker.CharacterModel.Health < hit);
        EngineHost.Build(() =>
        {
            var rain = new GameObject("Rain").AddComponent<RainSpellComponent>();
            rain.transform.position = worker.Position;
            // `<<` binds tighter than `|`, so the mask is layer 0 (value 1) plus the characters
            // layer. This lets the rain reach both the fire object and the worker.
            rain.targetLayer = 1 | 1 << Kit.CharactersLayer;
        });
        EngineHost.Run(1f);
        Assert.Null(GameObject.Find("Fire"));
        // Once the fire is gone, three more seconds must leave health unchanged.
        float putOut = worker.CharacterModel.Health;
        EngineHost.Run(3f);
        Assert.Equal(putOut, worker.CharacterModel.Health);
    }

    /// <summary>
    /// Rain extinguishes a fire that has a child particle system before anyone arrives. A worker
    /// spawned on the spot one second later must keep full health.
    /// </summary>
    [Fact]
    public void AFireWithFlamesPutOutByRainBurnsNobodyWhoComesLater()
    {
        var spot = new Vector3(5.5f, 0f, -3.5f);
        Level(() =>
        {
            var flames = Area("Fire", spot + Vector3.up * 0.5f, new Vector3(2f, 1f, 2f));
            new GameObject("Flames").AddComponent<ParticleSystem>().transform.parent = flames.transform;
            var fire = flames.gameObject.AddComponent<FireComponent>();
            fire.damagePerSecond = 5f;
            fire.fireTrigger = flames;
            var rain = new GameObject("Rain").AddComponent<RainSpellComponent>();
            rain.transform.position = spot;
            rain.targetLayer = 1;
        });
        EngineHost.Run(1f);

        var worker = Kit.Spawn(CharacterType.MimsWorker, spot);
        float full = worker.CharacterModel.Health;
        EngineHost.Run(2f);
        Assert.Equal(full, worker.CharacterModel.Health);
    }

    /// <summary>
    /// Both samples point along local ±x: 3 one way, -1 the other. The 90° yaw turns local +x into
    /// world -z. After one 0.02 s step both crates are expected at velocity (0, 0, -1), including
    /// the one that started at (0, 0, 3).
    /// </summary>
    [Fact]
    public void FieldsTurnWithTheirObjectOpposingSamplesCancelAndSpawnedMoversFollowThem()
    {
        Rigidbody still = null, running = null;
        SpawnGameObjectComponent spawn = null;
        Level(() =>
        {
            var field = new GameObject("Field").AddComponent<SimpleVectorFieldComponent>();
            field.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            field.distanceInfluenceCoef = 0f;
            field.fieldVectors = new[] { Sample(Vector3.zero, new Vector3(3f, 0f, 0f)), Sample(Vector3.one, new Vector3(-1f, 0f, 0f)) };
            var push = field.gameObject.AddComponent<AddForceInVectorFieldComponent>();
            push.vectorField = field;
            push.triggerComponent = Area("FieldArea", new Vector3(0f, 2f, 0f), new Vector3(6f, 2f, 6f));
            still = Crate("Still", new Vector3(-1f, 2f, 0f));
            running = Crate("Running", new Vector3(1f, 2f, 0f));
            // Gravity is off so the field is the only thing changing the crates' velocities.
            still.useGravity = running.useGravity = false;
            running.velocity = new Vector3(0f, 0f, 3f);

            var movers = new GameObject("Movers").AddComponent<TransformsInVectorFieldComponent>();
            movers.vectorField = field;
            movers.fallbackTargets = new[] { new GameObject("Home").transform };
            spawn = new GameObject("Spawn").AddComponent<SpawnGameObjectComponent>();
            spawn.transform.position = new Vector3(0f, 5f, 0f);
            spawn.baseTimeToSpawn = 0.1f;
            spawn.spawnPrefab = EngineHost.CreatePrefab("Mover");
            // Each clone of the spawned prefab is expected to follow the same field, ending with z
            // below -1 after three seconds.
            spawn.spawnPrefab.AddComponent<MoveTransformInVectorFieldComponent>();
            movers.objectSpawns = new[] { spawn };
        });
        EngineHost.Step(0.02f);
        Near(new Vector3(0f, 0f, -1f), still.velocity);
        Near(new Vector3(0f, 0f, -1f), running.velocity);
        EngineHost.Run(0.2f);
        var mover = GameObject.Find("Mover(Clone)").transform;
        EngineHost.Run(3f);
        Assert.True(mover.position.z < -1f);
    }

    /// <summary>
    /// Five independent setups share one scene, each placed far enough from the others that its
    /// force reaches only its own body.
    /// </summary>
    [Fact]
    public void ForceComponentsPushTheBodiesTheyReach()
    {
        Rigidbody once = null, steady = null, blown = null, pulled = null, kicked = null;
        Level(() =>
        {
            once = Crate("Once", new Vector3(-6f, 3f, 6f));
            var push = once.gameObject.AddComponent<AddForceComponent>();
            // The single push is expected to leave the crate at exactly (0, 0, 2).
            push.force = new Vector3(0f, 0f, 2f);
            steady = Crate("Steady", new Vector3(-4f, 3f, 6f));
            push = steady.gameObject.AddComponent<AddForceComponent>();
            push.force = new Vector3(0f, 0f, 1f);
            // A continuous acceleration of 1 over the test's 1 s total should give a z velocity of
            // about 1.
            push.forceMode = ForceMode.Acceleration;
            push.continousForce = true;
            once.useGravity = steady.useGravity = false;

            blown = Crate("Blown", new Vector3(0f, 0.25f, 6f));
            var blast = blown.gameObject.AddComponent<AddExplosionForceComponent>();
            blast.explosionCenter = new GameObject("Bang").transform;
            // The explosion centre is 1 unit on -x, so the crate is expected past x = 0.5.
            blast.explosionCenter.position = new Vector3(-1f, 0.25f, 6f);

            var well = new GameObject("Well").AddComponent<GravitationPointComponent>();
            well.transform.position = new Vector3(6f, 4f, -6f);
            // The attractor sits above the crate inside the trigger, lifting it above y = 2.5.
            well.trigger = Area("WellArea", new Vector3(6f, 3f, -6f), new Vector3(3f, 4f, 3f));
            pulled = Crate("Pulled", new Vector3(6f, 2f, -6f));

            var kick = Area("KickArea", new Vector3(-6f, 0.5f, -2f), new Vector3(2f, 1f, 2f)).gameObject.AddComponent<OnTriggerEnterAddRandomForceComponent>();
            kick.trigger = kick.GetComponent<TriggerEventsComponent>();
            // A flat zero angle and a flat force of 4 make the kick deterministic: horizontal
            // velocity (0, 0, 4).
            kick.randomAngle = AnimationCurve.Linear(0f, 0f, 1f, 0f);
            kick.randomForce = AnimationCurve.Linear(0f, 4f, 1f, 4f);
            kicked = Crate("Kicked", new Vector3(-6f, 0.25f, -2f));
        });
        var worker = Kit.Spawn(CharacterType.MimsWorker, new Vector3(3.5f, 0f, 0.5f));
        EngineHost.Build(() =>
        {
            var updraft = new GameObject("Updraft").AddComponent<DirectionalForceComponent>();
            updraft.transform.position = new Vector3(3.5f, 0f, 0.5f);
            updraft.force = Vector3.up * 5f;
            // The layer mask and the Worker AI predicate limit the updraft to the worker.
            updraft.targetLayer = 1 << Kit.CharactersLayer;
            updraft.target.predicates = new[] { new CharacterPredicate { aiTypes = new[] { AIType.Worker } } };
        });
        var locomotion = ((IMovementAI)worker.AgentAI).LocomotionSuspended;
        EngineHost.Run(0.2f);
        // At 0.2 s the worker is airborne with locomotion suspended. By 1 s it must be free again.
        Assert.True(worker.Position.y > 0.5f && !locomotion.IsFree);
        EngineHost.Run(0.8f);

        Assert.True(locomotion.IsFree);
        Assert.Equal(new Vector3(0f, 0f, 2f), once.velocity);
        Assert.InRange(steady.velocity.z, 0.9f, 1.1f);
        Assert.True(blown.position.x > 0.5f);
        Assert.True(pulled.position.y > 2.5f);
        Near(new Vector3(0f, 0f, 4f), Flat(kicked.velocity));
    }

    /// <summary>
    /// The constant height curve keeps the tornado at full height for its 3 s life. At 1 s it must
    /// be holding both the crate and the worker aloft, with the worker's body unconstrained.
    /// </summary>
    [Fact]
    public void TornadoLiftsWhatItCatchesAndSetsCharactersBackOnTheirFeet()
    {
        Rigidbody crate = null;
        Level(() => crate = Crate("Crate", new Vector3(-3f, 0.25f, -2f)));
        var worker = Kit.Spawn(CharacterType.MimsWorker, new Vector3(-4.5f, 0f, -3.5f));
        EngineHost.Build(() =>
        {
            var tornado = new GameObject("Tornado").AddComponent<TornadoComponent>();
            tornado.transform.position = new Vector3(-4f, 0f, -3f);
            tornado.targetsLayer = 1 | 1 << Kit.CharactersLayer;
            tornado.heightRatioByTime = AnimationCurve.Linear(0f, 1f, 1f, 1f);
            tornado.duration = 3f;
        });
        var locomotion = ((IMovementAI)worker.AgentAI).LocomotionSuspended;
        EngineHost.Run(1f);
        Assert.True(worker.Position.y > 1f && crate.position.y > 1f);
        Assert.False(locomotion.IsFree);
        Assert.Equal(RigidbodyConstraints.None, worker.CharacterModel.Body.constraints);

        // Long after the 3 s duration the tornado object is gone. The worker must walk again and
        // stand upright to within 1°.
        EngineHost.Run(10f);
        Assert.Null(GameObject.Find("Tornado"));
        Assert.True(locomotion.IsFree);
        Assert.True(Vector3.Angle(Vector3.up, worker.Orientation * Vector3.up) < 1f);
    }

    /// <summary>
    /// Three silos and one excluded shrine are placed. The first quake must leave exactly one silo
    /// and the shrine. The second, with destroyAllStructures, removes the remaining silo but still
    /// spares the shrine.
    /// </summary>
    [Fact]
    public void EarthquakeDemolishesItsShareOfStructuresButNotTheExcludedOnes()
    {
        GameObject silo = Silo("Silo"), shrine = Silo("Shrine");
        Level(() =>
        {
            Place(silo, 2, 2);
            Place(silo, 4, 2);
            Place(silo, 6, 2);
            Place(shrine, 8, 2);
        });
        EngineHost.Build(() =>
        {
            var quake = new GameObject("Quake").AddComponent<EarthquakeComponent>();
            quake.duration = 1f;
            quake.dimnishingTime = 0.5f;
            quake.minStructuresCount = 2;
            quake.maxStructuresCount = 3;
            quake.excludedStructures = new[] { shrine };
        });
        Assert.Equal(3, Structures(silo));
        EngineHost.Run(2f);
        Assert.Null(GameObject.Find("Quake"));
        Assert.Equal(1, Structures(silo));
        Assert.Equal(1, Structures(shrine));

        EngineHost.Build(() =>
        {
            var quake = new GameObject("Quake").AddComponent<EarthquakeComponent>();
            quake.destroyAllStructures = true;
            quake.duration = 0.5f;
            quake.excludedStructures = new[] { shrine };
        });
        EngineHost.Run(1f);
        Assert.Equal(0, Structures(silo));
        Assert.Equal(1, Structures(shrine));
    }

    /// <summary>
    /// Two workers inside the portal meet charactersToDevour = 2. Within two steps they are
    /// devoured, the gate is destroyed and the glow stops emitting. In the same steps a third
    /// worker is swallowed by the black hole.
    /// </summary>
    [Fact]
    public void PortalDevoursItsShareAndBlackHoleSpitsRewardsUntilItsObjectsCloseIt()
    {
        GameObject gate = null, lid = null;
        ParticleSystem glow = null;
        Level(() =>
        {
            var mouth = Area("Portal", new Vector3(-4f, 0.5f, -4f), new Vector3(3f, 1f, 3f));
            var portal = mouth.gameObject.AddComponent<DevouringPortalComponent>();
            portal.devourCharacterTrigger = mouth;
            portal.charactersToDevour = 2;
            glow = new GameObject("Glow").AddComponent<ParticleSystem>();
            glow.transform.parent = mouth.transform;
            portal.particleTransform = mouth.transform;
            gate = new GameObject("Gate");
            portal.destroyOnRelease = gate.transform;

            var hole = Area("Hole", new Vector3(4f, 0.5f, 4f), new Vector3(2f, 1f, 2f));
            var blackHole = hole.gameObject.AddComponent<BlackHoleComponent>();
            blackHole.trigger = hole;
            blackHole.refreshTime = 1f;
            var coin = EngineHost.CreatePrefab("Coin");
            coin.AddComponent<SphereCollider>().radius = 0.2f;
            coin.AddComponent<Rigidbody>();
            var chest = EngineHost.CreatePrefab("Chest");
            chest.AddComponent<BoxCollider>();
            chest.AddComponent<Rigidbody>();
            blackHole.spitObjects = new[]
            {
                new BlackHoleComponent.SpitObject { prefab = chest, valueCost = 500f },
                new BlackHoleComponent.SpitObject { prefab = coin, valueCost = 50f }
            };
            lid = Inactive("Lid");
            blackHole.activateOnBlackHoleClosing.objects = new[] { lid };
        });
        var first = Kit.Spawn(CharacterType.MimsWorker, new Vector3(-4.5f, 0f, -4.5f));
        var second = Kit.Spawn(CharacterType.MimsWorker, new Vector3(-3.5f, 0f, -3.5f));
        var swallowed = Kit.Spawn(CharacterType.MimsWorker, new Vector3(3.5f, 0f, 3.5f));
        // The swallowed worker's worth is MaxHealth + AttackDamage. The cast truncates, so a worth
        // of 130 yields 2 coins.
        float worth = swallowed.CharacterModel.MaxHealth + swallowed.CharacterModel.AttackDamage;
        EngineHost.Step(0.02f);
        EngineHost.Step(0.02f);
        Assert.True(first.IsDestroyed && second.IsDestroyed && swallowed.IsDestroyed);
        Assert.True(gate == null);
        Assert.False(glow.enableEmission);

        EngineHost.Run(2.5f);
        Assert.Equal((int)(worth / 50f), Count("Coin"));
        // No chest is expected among the rewards.
        Assert.Equal(0, Count("Chest"));
        // Feeding a valued object into the black hole closes it. The hole and the relic disappear
        // and the lid is activated.
        EngineHost.Build(() => Crate("Relic", new Vector3(4f, 0.25f, 4f)).gameObject.AddComponent<BlackHoleObjectComponent>().value = 10f);
        EngineHost.Run(0.1f);
        Assert.Null(GameObject.Find("Hole"));
        Assert.Null(GameObject.Find("Relic"));
        Assert.True(lid.activeSelf);
    }

    /// <summary>
    /// The geyser's water is driven by two mirrored curves between Low (y = 0) and High (y = 1).
    /// Halfway through the falling curve, at 0.5 s, the level is about 0.5. The first eruption
    /// comes by 1.1 s with the water low, the level refills above 0.8 by 2.1 s, and a second
    /// eruption follows by 3.1 s.
    /// </summary>
    [Fact]
    public void GeyserEruptsEveryCycleAndCreepSpreadsOverItsRegion()
    {
        Transform water = null, high = null, low = null;
        CreepRegionComponent creep = null;
        Level(() =>
        {
            var geyser = new GameObject("Geyser").AddComponent<GeyserComponent>();
            geyser.geyserHole = geyser.transform;
            geyser.geyserEruptionPrefab = EngineHost.CreatePrefab("Eruption");
            geyser.waterSurface = water = new GameObject("Water").transform;
            geyser.highWaterPosition = high = new GameObject("High").transform;
            high.position = Vector3.up;
            geyser.lowWaterPosition = low = new GameObject("Low").transform;
            geyser.beforeEruptionWaterLevelCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
            geyser.afterEruptionWaterLevelCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

            var field = new GameObject("Field").AddComponent<PolyLineComponent>();
            field.positions = new[] { new Vector3(-6f, 0f, -6f), new Vector3(-2f, 0f, -6f), new Vector3(-2f, 0f, -2f), new Vector3(-6f, 0f, -2f) };
            creep = field.gameObject.AddComponent<CreepRegionComponent>();
            creep.polyLine = field;
            creep.creepPrefabs = new[] { EngineHost.CreatePrefab("Moss") };
            var seed = new GameObject("Seed").transform;
            seed.position = new Vector3(-5.5f, 0f, -5.5f);
            creep.creepStartingPoints = new[] { seed };
            // The creep spreads to neighbours every 0.3 s from a seed in the region's corner cell.
            // Its count at 0.5 s is therefore only checked loosely.
            creep.timeToCreepNeighbours = AnimationCurve.Linear(0f, 0.3f, 1f, 0.3f);
        });
        EngineHost.Run(0.5f);
        Assert.InRange(water.position.y, 0.45f, 0.55f);
        Assert.InRange(creep.CreepedCellsCount, 2, 15);
        EngineHost.Run(0.6f);
        Assert.Equal(1, Count("Eruption"));
        Assert.True(water.position.y < 0.2f);
        EngineHost.Run(1f);
        Assert.True(water.position.y > 0.8f);
        EngineHost.Run(1f);
        Assert.Equal(2, Count("Eruption"));

        // The 4 × 4 unit square holds 16 cells, all creeped by now. Every moss clone stays inside
        // x ∈ [-6, -2].
        Assert.Equal(16, creep.CreepedCellsCount);
        Assert.All(creep.GetComponentsInChildren<Transform>().Where(t => t.name == "Moss(Clone)"), t => Assert.InRange(t.position.x, -6f, -2f));
        // StartCreepingAt reports false both for an already creeped cell and for a point outside
        // the region.
        Assert.False(creep.StartCreepingAt(new Vector3(-4.5f, 0f, -4.5f)));
        Assert.False(creep.StartCreepingAt(new Vector3(4.5f, 0f, 4.5f)));
    }

    /// <summary>
    /// The edges at -3.2 and -2.2 cut through cells. Partial cells still count: x from -6 to -3.2
    /// spans 3 unit columns and z from -6 to -2.2 spans 4 rows, giving 12.
    /// </summary>
    [Fact]
    public void ACreepRegionCuttingThroughCellsCreepsItsLastRowAndColumnToo()
    {
        CreepRegionComponent creep = null;
        Level(() =>
        {
            var field = new GameObject("Field").AddComponent<PolyLineComponent>();
            field.positions = new[] { new Vector3(-6f, 0f, -6f), new Vector3(-3.2f, 0f, -6f), new Vector3(-3.2f, 0f, -2.2f), new Vector3(-6f, 0f, -2.2f) };
            creep = field.gameObject.AddComponent<CreepRegionComponent>();
            creep.polyLine = field;
            creep.creepPrefabs = new[] { EngineHost.CreatePrefab("Moss") };
            creep.startFullyCreeped = true;
            creep.timeToCreepNeighbours = AnimationCurve.Linear(0f, 0.3f, 1f, 0.3f);
        });
        EngineHost.Step(0.02f);

        Assert.Equal(12, creep.CreepedCellsCount);
    }

    [Fact]
    public void ShadeWandersCapturesASoulAndRecoversFromDamageInsteadOfLosingHealth()
    {
        var shadePrefab = Kit.Character(CharacterType.Shade, AIType.Predator);
        // The shade prefab is kinematic with a fast run speed, fast turning and a 2-unit attack
        // reach, set before the level loads so spawned shades inherit them.
        shadePrefab.GetComponent<Rigidbody>().isKinematic = true;
        var shade = shadePrefab.AddComponent<ShadeComponent>();
        shade.capturedSoulPrefab = EngineHost.CreatePrefab("Soul");
        shade.capturedSoulPosition = shadePrefab.transform;
        var model = shadePrefab.GetComponent<AnimalModelComponent>();
        model.runSpeed = 6f;
        model.maxAngularSpeed = 540f;
        model.attackDistance = 2f;
        EngineHost.LoadLevel(ExampleLevel.Name);
        BoxZoneComponent sky = null;
        EngineHost.Build(() =>
        {
            Kit.Characters(Kit.Character(CharacterType.MimsWorker, AIType.Worker), shadePrefab);
            sky = new GameObject("Sky").AddComponent<BoxZoneComponent>();
            sky.transform.position = Vector3.up;
            sky.size = new Vector3(20f, 2f, 20f);
            // Four thin walls 1.5 units from (0.5, 0.5) form a pen. Walls on ±x are 0.2 thick in x
            // and 3 long in z, and the ±z walls the reverse.
            foreach (var side in new[] { Vector3.right, Vector3.left, Vector3.forward, Vector3.back })
            {
                var wall = new GameObject("Pen").AddComponent<BoxCollider>();
                wall.transform.position = new Vector3(0.5f, 0.3f, 0.5f) + side * 1.5f;
                wall.size = new Vector3(side.z == 0f ? 0.2f : 3f, 0.6f, side.x == 0f ? 0.2f : 3f);
            }
        });
        EngineHost.Step(0.02f);
        // The shade spawns inside the sky zone, which spans y 0 to 2, and must wander more than
        // 0.5 units from the pen centre in two seconds.
        var ghost = Kit.Spawn(CharacterType.Shade, new Vector3(0.5f, 1.5f, 0.5f));
        ghost.AgentRoot.GetComponent<ShadeComponent>().flyZone = sky;
        EngineHost.Run(2f);
        Assert.True(Flat(ghost.Position - new Vector3(0.5f, 0f, 0.5f)).magnitude > 0.5f);
        Kit.Spawn(CharacterType.MimsWorker, new Vector3(0.5f, 0f, 0.5f));
        // Up to 1500 steps of 0.02 s (30 s) are allowed for the shade to reach the worker and
        // produce a soul.
        for (int i = 0; i < 1500 && GameObject.Find("Soul(Clone)") == null; i++)
        {
            EngineHost.Step(0.02f);
        }
        Assert.NotNull(GameObject.Find("Soul(Clone)"));

        // Damage is expected to leave health at maximum. The shade instead disables itself within
        // 10 s and is enabled again after 3.1 s.
        ghost.CharacterModel.Health -= 30f;
        Assert.Equal(ghost.CharacterModel.MaxHealth, ghost.CharacterModel.Health);
        for (int i = 0; i < 500 && ghost.Enabled; i++)
        {
            EngineHost.Step(0.02f);
        }
        Assert.False(ghost.Enabled);
        EngineHost.Run(3.1f);
        Assert.True(ghost.Enabled);
    }

    [Fact]
    public void RocketDrillStrikesForEachShareOfBioMassAndTheRockFallsApartOverItsStrikes()
    {
        var pieces = new Rigidbody[4];
        GameObject opened = null;
        Level(() =>
        {
            // The collector's work sound looks up ExtractorWork, so that clip is registered first.
            var sound = new GameObject("Sound").AddComponent<RegisterSoundNameComponent>();
            sound.soundName = SoundName.ExtractorWork;
            sound.audioClip = AudioClip.Create("work", 4410, 1, 44100, false);
            Kit.Technologies(TechnologyName.TechnologyFarm);
            var rock = new GameObject("DrilledRock").AddComponent<DrilledRockComponent>();
            rock.strikesToDestruct = 2;
            rock.stoneToDrillTransparentMaterial = new Material((Shader)null) { color = Color.white };
            for (int i = 0; i < pieces.Length; i++)
            {
                pieces[i] = Crate("Piece" + i, new Vector3(6f, 0.25f + i, 6f));
                pieces[i].isKinematic = true;
                pieces[i].gameObject.AddComponent<MeshRenderer>();
                pieces[i].gameObject.AddComponent<FadeAndDestroyObjectComponent>().enabled = false;
            }
            rock.rockPieces = pieces.Select(p => p.transform).ToArray();
            opened = Inactive("Passage");
            rock.activateOnCompleted.objects = new[] { opened };
        });
        // One step after placement the collector's drill exists and can be found.
        EngineHost.Build(() => Place(Collector(), 8, 8));
        EngineHost.Step(0.02f);
        var drill = Object.FindObjectOfType<RocketDrillComponent>();
        int strikes = 0;
        drill.DrillStrike += (sender, e) => strikes++;

        // A fruit worth 15 gives one strike per 10 biomass, leaving 5. With strikesToDestruct = 2,
        // the last two of the four pieces fall after the first strike.
        EngineHost.Build(() => Fruit(new Vector3(0.5f, 1f, 0.5f), 15));
        EngineHost.Run(1.5f);
        Assert.Equal(1, strikes);
        Assert.Equal(5, drill.AccumulatedBioMass);
        Assert.Equal(new[] { false, false, true, true }, pieces.Select(p => p.isKinematic));
        Assert.False(opened.activeSelf);

        // Another 5 brings the total to 10, giving the second strike. All pieces fall, the passage
        // activates, and three seconds later every piece has been destroyed.
        EngineHost.Build(() => Fruit(new Vector3(0.5f, 1f, 0.5f), 5));
        EngineHost.Run(1.5f);
        Assert.Equal(2, strikes);
        Assert.True(pieces.All(p => !p.isKinematic));
        Assert.True(opened.activeSelf);
        EngineHost.Run(3f);
        Assert.True(pieces.All(p => p == null));
    }

    [Fact]
    public void FertilityRegionSetsTheRatioOfPlantsStandingInIt()
    {
        var bush = EngineHost.CreatePrefab("Bush");
        bush.AddComponent<BoxCollider>();
        bush.AddComponent<StructurePrebuildDataComponent>();
        var growth = Kit.Clip("growth", 1f);
        bush.AddComponent<Animation>().AddClip(growth, growth.name);
        bush.AddComponent<FruitPlantComponent>().growth = growth;
        Level(() =>
        {
            Place(bush, 2, 2);
            Place(bush, 12, 4);
            var meadow = new GameObject("Meadow").AddComponent<PolyLineComponent>();
            meadow.positions = new[] { new Vector3(-6f, 0f, -6f), new Vector3(-2f, 0f, -6f), new Vector3(-2f, 0f, -2f), new Vector3(-6f, 0f, -2f) };
            var fertile = meadow.gameObject.AddComponent<FertilityRegionComponent>();
            fertile.polyLine = meadow;
            fertile.fertilityRatioInRegion = 3f;
        });
        EngineHost.Build(() => Place(bush, 3, 3));
        var ratios = Object.FindObjectsOfType<FruitPlantComponent>().OrderBy(p => p.transform.position.x).Select(p => p.FertilityRatio);
        Assert.Equal(new[] { 3f, 3f, 1f }, ratios);
    }

    /// <summary>
    /// Eating makes the fruit uncollectible immediately. Shortly after the swallow moment, the eat
    /// normalized position times the eat clip length, the fruit is partly shrunk. 0.4 s later it is
    /// destroyed, leaving no stray "New Game Object" behind.
    /// </summary>
    [Fact]
    public void AnEatenFruitIsSwallowedShrinkingIntoTheMouthThenGone()
    {
        Level(() => Kit.Technologies(TechnologyName.TechnologyFarm));
        var worker = Kit.Spawn(CharacterType.MimsWorker, new Vector3(0.5f, 0f, 0.5f));
        EngineHost.Build(() => Fruit(new Vector3(1.5f, 0.25f, 0.5f), 5));
        EngineHost.Step(0.02f);
        var fruit = GameObject.Find("Fruit");
        var eaten = (IFruit)fruit.GetComponent<CollectibleObjectComponent>().CollectibleObject;
        ((IEatAI)worker.AgentAI).Eat(eaten);
        Assert.False(eaten.IsCollectible);
        float swallowAt = worker.CharacterModel.EatNormalizedPosition * worker.CharacterModel.eat.length;
        EngineHost.Run(swallowAt + 0.15f);
        Assert.InRange(fruit.transform.localScale.x, 0.01f, 0.99f);
        EngineHost.Run(0.4f);
        Assert.True(fruit == null);
        Assert.Null(GameObject.Find("New Game Object"));
    }

    /// <summary>
    /// Builds a meteor prefab. Its child Stone is both the collider and the model, with a particle
    /// tail. On impact it leaves a self-destroying blast that damages only characters, up to 30
    /// within 4 units.
    /// </summary>
    private static GameObject Meteor()
    {
        var meteor = EngineHost.CreatePrefab("Meteor");
        var falling = meteor.AddComponent<FallingMeteorComponent>();
        var rock = new GameObject("Stone");
        rock.transform.parent = meteor.transform;
        falling.meteorCollider = rock.AddComponent<SphereCollider>();
        rock.AddComponent<Rigidbody>();
        falling.meteorModel = rock.transform;
        falling.meteorTail = new GameObject("Tail").AddComponent<ParticleSystem>();
        falling.meteorTail.transform.parent = rock.transform;
        falling.onHitPrefab = EngineHost.CreatePrefab("Blast");
        var blast = falling.onHitPrefab.AddComponent<BlastComponent>();
        blast.targetLayer = 1 << Kit.CharactersLayer;
        blast.explosionMaxDamage = 30;
        blast.range = 4f;
        blast.autoDestroy = true;
        return meteor;
    }

    /// <summary>
    /// A fruit collector whose knives extract fruit and whose rocket drill strikes every 10 biomass.
    /// </summary>
    private static GameObject Collector()
    {
        var prefab = EngineHost.CreatePrefab("Collector");
        prefab.AddComponent<BoxCollider>();
        prefab.AddComponent<StructurePrebuildDataComponent>();
        var generator = prefab.AddComponent<FruitCollectorStructureGeneratorComponent>();
        generator.throwingPoint = prefab.transform;
        // This is the sound name registered in the rocket drill test.
        generator.fruitCollectorWorkSound.soundName = SoundName.ExtractorWork;
        var knives = new GameObject("Knives");
        knives.transform.parent = prefab.transform;
        knives.AddComponent<BoxCollider>().isTrigger = true;
        prefab.AddComponent<ExtractorComponent>().knivesCollider = knives;
        var drill = new GameObject("Drill").AddComponent<RocketDrillComponent>();
        drill.transform.parent = prefab.transform;
        // The drill plays its strike, back and extract clips on this Animation.
        drill.targetAnimation = drill.gameObject.AddComponent<Animation>();
        drill.drillStrikeAnimClip = Kit.Clip("strike", 0.5f);
        drill.drillStrikeBackAnimClip = Kit.Clip("back", 0.5f);
        drill.drillExtractAnimClip = Kit.Clip("extract", 1f);
        return prefab;
    }

    private static void Fruit(Vector3 position, int value)
    {
        // The fruit is a crate made collectible as bio fruit with the given value. That value is
        // what the rocket drill accumulates.
        var fruit = Crate("Fruit", position).gameObject.AddComponent<CollectibleObjectComponent>();
        fruit.collectibleType = CollectibleType.BioFruit;
        fruit.fruitValue = value;
        fruit.lifespan = 100f;
    }

    /// <summary>
    /// Wraps a position and vector into one sample of a SimpleVectorFieldComponent.
    /// </summary>
    private static SimpleVectorFieldComponent.FieldVector Sample(Vector3 position, Vector3 vector)
    {
        return new SimpleVectorFieldComponent.FieldVector { position = position, vector = vector };
    }
}
