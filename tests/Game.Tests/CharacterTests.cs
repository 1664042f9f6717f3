/*
 * Tests of spawning, character AI, combat, death and the special creatures: each test builds a
 * level from prefabs, spawns or builds characters, advances the engine with EngineHost.Step or
 * EngineHost.Run and then checks behaviors, health, counters or which objects are left.
 * EngineHost.Run(seconds) runs 0.02 s frames while the elapsed time stays below seconds minus half
 * a frame, so Run(0.2f) is 10 frames and Run(3f) is 150. Objects made with EngineHost.CreatePrefab
 * are never awake or updated; only their copies in the scene act.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Spawn characters, character AI, combat, death and the special creatures.
/// </summary>
public class CharacterTests : GameTest
{
    [Fact]
    public void CreateCharacterMessageSpawnsAndCountsTheCharacter()
    {
        // The root returned by the level gives access to the managers whose counters are checked
        // below.
        var root = CreaturesKit.Level(CreaturesKit.Worker());

        var worker = Kit.Spawn(CharacterType.MimsWorker, CreaturesKit.At(8, 8));
        // One frame passes before the type, the AI and both counters are read.
        EngineHost.Step(0.02f);

        Assert.Equal(CharacterType.MimsWorker, worker.CharacterType);
        Assert.IsType<GenericCharacterAgentAI>(worker.AgentAI);
        Assert.Equal(1, root.ObjectsManager.CharactersManager.MimsWorkersCount.Value);
        Assert.Equal(1, root.ObjectsManager.CharactersManager.MimsCount.Value);
    }

    [Fact]
    public void ACharacterTypeWithoutAPrefabIsRefused()
    {
        CreaturesKit.Level(CreaturesKit.Worker());

        // The level holds only the worker prefab, so spawning a bear must throw; the test only
        // checks that the message names the missing type.
        var error = Assert.Throws<GameException>(() => Kit.Spawn(CharacterType.Bear, CreaturesKit.At(8, 8)));

        Assert.Contains("'Bear' not found", error.Message);
    }

    [Fact]
    public void AWorkerSeeingAPredatorRemembersItAndEscapes()
    {
        CreaturesKit.Level(CreaturesKit.Worker(), CreaturesKit.Bear());
        var worker = Kit.Spawn(CharacterType.MimsWorker, CreaturesKit.At(8, 8));
        var bear = Kit.Spawn(CharacterType.Bear, CreaturesKit.At(8, 12));
        EngineHost.Run(0.2f);

        var ai = (GenericCharacterAgentAI)worker.AgentAI;
        Assert.Same(bear, ai.ThreatsMemory.GetClosest().Object);
        Assert.IsType<EscapeBehavior>(ai.Behavior);
    }

    [Fact]
    public void ATiredWorkerRestsInAPoweredHouseWithRoom()
    {
        var prefab = CreaturesKit.Worker();
        // The prefab is changed before the level is built, so the spawned worker carries the ratio
        // of 1.
        prefab.GetComponent<AnimalModelComponent>().exhaustationAlertRatio = 1f;
        CreaturesKit.Level(prefab);
        var house = CreaturesKit.PoweredHouse(12, 8);
        var worker = Kit.Spawn(CharacterType.MimsWorker, CreaturesKit.At(4, 8));
        EngineHost.Run(0.5f);

        // After the first 0.5 s the house is not operational yet, so the worker is still
        // wandering; the next 1.5 s must bring it to HousingBehavior.
        Assert.False(house.IsOpperational());
        Assert.IsType<WanderBehavior>(worker.AgentAI.Behavior);

        EngineHost.Run(1.5f);
        Assert.IsType<HousingBehavior>(worker.AgentAI.Behavior);
        // Each wait loop is capped at 1000 frames of 0.02 s, which is 20 s of game time, so a
        // worker that never enters or leaves the house fails the assertion below instead of
        // hanging the test.
        for (int i = 0; i < 1000 && worker.Enabled; i++)
        {
            EngineHost.Step(0.02f);
        }
        // While the worker is in the house it is disabled, and it fills the house's free room.
        Assert.False(worker.Enabled);
        Assert.False(house.HasFreeRoom());
        for (int i = 0; i < 1000 && !worker.Enabled; i++)
        {
            EngineHost.Step(0.02f);
        }
        // Once the worker is enabled again, its stamina must be between 99 and 100.
        Assert.InRange(worker.CharacterModel.Stamina, 99f, 100f);
    }

    [Fact]
    public void AWorkerTakingAFruitToTheExtractorKnowsBothPathsWhileWalking()
    {
        CreaturesKit.Level(CreaturesKit.Worker());
        var fruit = CreaturesKit.ExtractorAndFruit(4, 10, 7, 5);
        var worker = Kit.Spawn(CharacterType.MimsWorker, CreaturesKit.At(4, 4));
        EngineHost.Run(0.2f);

        // Assert.IsType returns the behavior cast to its type, so its path flag can be read while
        // the fruit is not yet carried.
        var collect = Assert.IsType<CollectToExtractorBehavior>(worker.AgentAI.Behavior);
        Assert.False(fruit.IsCarried);
        Assert.True(collect.PathToItemAndDestinationFound);
    }

    [Fact]
    public void AHerdAnimalEatsAFruitItSeesAndGrows()
    {
        var sheep = Kit.Character(CharacterType.Sheep, AIType.Herd);
        var model = sheep.GetComponent<AnimalModelComponent>();
        // The sheep prefab is given BioFruit as food and half its full growth before the level
        // copies it, so growing to a ratio of 1 can be checked after the fruit is eaten.
        model.foodTypes = new[] { CollectibleType.BioFruit };
        model.initialGrowthRatio = 0.5f;
        CreaturesKit.Level(sheep);
        var animal = Kit.Spawn(CharacterType.Sheep, CreaturesKit.At(8, 8));
        var fruit = CreaturesKit.Fruit(CreaturesKit.At(8, 11));
        EngineHost.Run(1f);

        Assert.IsType<FruitEatBehavior>(animal.AgentAI.Behavior);
        EngineHost.Run(3f);
        Assert.True(fruit.IsDestroyed);
        Assert.Equal(1f, animal.CharacterModel.GetGrowthRatio());
    }

    /// <summary>
    /// A resolver that never resolves anything: each check only records the game time, so the
    /// number of entries tells how often the behavior manager offers agents to its resolvers.
    /// </summary>
    private class PassCounter : IBehaviorResolver
    {
        public readonly List<float> Times = new List<float>();

        public bool IsProperResolverForAgent(IAgentAI agent)
        {
            Times.Add(Time.time);
            // Returning false means ResolveAgentBehavior is never reached and the worker's
            // behavior stays as the other resolvers set it.
            return false;
        }

        public bool ResolveAgentBehavior(IAgentAI agent)
        {
            return false;
        }
    }

    [Fact]
    public void AllResolversRunAboutEveryThreeTenthsOfASecond()
    {
        var root = CreaturesKit.Level(CreaturesKit.Worker());
        Kit.Spawn(CharacterType.MimsWorker, CreaturesKit.At(8, 8));
        var counter = new PassCounter();
        // The counter is added to the same list as the level's own resolvers, so it is checked on
        // the same passes as they are.
        root.BehaviorManager.BehaviorResolvers.Add(counter);

        EngineHost.Run(3f);

        // In 3 s a pass about every 0.3 s gives 10 entries; the range 9 to 11 allows one pass more
        // or less.
        Assert.InRange(counter.Times.Count, 9, 11);
    }

    [Fact]
    public void APredatorStrongerThanAWorkerKillsIt()
    {
        var root = CreaturesKit.Level(CreaturesKit.Worker(), CreaturesKit.Bear(200));
        var events = new List<string>();
        // Both listeners are registered before the characters exist, and the list records the
        // order of the messages, so the test checks that the death message comes before the
        // destroyed message.
        Messenger.AddListener<CharacterDiesMessage>(MessangerMessage.CharacterDies, m => events.Add("dies"));
        Messenger.AddListener<DestroyedMessage<ICharacter>>(MessangerMessage.CharacterDestroyed, m => events.Add("destroyed"));
        var worker = Kit.Spawn(CharacterType.MimsWorker, CreaturesKit.At(8, 10));
        Kit.Spawn(CharacterType.Bear, CreaturesKit.At(8, 8));

        // The loop runs at most 1000 frames, stopping as soon as the worker is destroyed.
        for (int i = 0; i < 1000 && !worker.IsDestroyed; i++)
        {
            EngineHost.Step(0.02f);
        }

        Assert.True(worker.IsDestroyed);
        Assert.Equal(new[] { "dies", "destroyed" }, events);
        Assert.Equal(0, root.ObjectsManager.CharactersManager.MimsWorkersCount.Value);
    }

    [Fact]
    public void ADyingCharacterIsNoLongerAnAttackTarget()
    {
        CreaturesKit.Level(CreaturesKit.Worker());
        var worker = Kit.Spawn(CharacterType.MimsWorker, CreaturesKit.At(8, 8));
        EngineHost.Step(0.02f);
        // The attack target is taken from the worker's agent root after one frame, and it must be
        // available before any damage is done.
        var target = worker.AgentRoot.GetComponent<AttackTargetComponent>().AttackTarget;
        Assert.True(target.IsAvailable);

        // 1000 damage kills the worker; one frame later it is dead but not yet destroyed, and it
        // must already have stopped being available as a target.
        target.SufferDamage(1000);
        EngineHost.Step(0.02f);

        Assert.True(worker.CharacterModel.IsDead);
        Assert.False(worker.IsDestroyed);
        Assert.False(target.IsAvailable);
    }

    [Fact]
    public void AGuardianKillsThePestsAndPredatorsItSees()
    {
        CreaturesKit.Level(CreaturesKit.Guardian(200), CreaturesKit.Bear(1), CreaturesKit.Pest());
        var guardian = Kit.Spawn(CharacterType.MimsGuardian, CreaturesKit.At(8, 8));
        var pest = Kit.Spawn(CharacterType.Buggle, CreaturesKit.At(9, 11));
        var bear = Kit.Spawn(CharacterType.Bear, CreaturesKit.At(6, 12));
        EngineHost.Run(1f);

        Assert.IsType<AttackBehavior>(guardian.AgentAI.Behavior);
        EngineHost.Run(6f);
        Assert.True(pest.IsDestroyed);
        Assert.True(bear.IsDestroyed);
        Assert.False(guardian.CharacterModel.IsDead);
    }

    [Fact]
    public void AGuardianOrderedToAttackAFarTargetHitsPreyInReachOnTheWay()
    {
        var root = CreaturesKit.Level(CreaturesKit.Guardian(10, false), CreaturesKit.Pest(0f));
        // The sound object is built inside EngineHost.Build, so its components wake only after the
        // builder returns.
        EngineHost.Build(() => Kit.Sounds(SoundName.OrderAttack));
        var guardian = Kit.Spawn(CharacterType.MimsGuardian, CreaturesKit.At(8, 4));
        var near = Kit.Spawn(CharacterType.Buggle, CreaturesKit.At(8, 5));
        var far = Kit.Spawn(CharacterType.Buggle, CreaturesKit.At(8, 13));
        EngineHost.Step(0.02f);
        // The guardian is clicked first; LeftControl is held only for the click on the far buggle
        // and released at once, so later frames see the key up.
        Kit.Click(guardian.BodyCenter);
        EngineHost.SetKey(KeyCode.LeftControl, true);
        Kit.Click(far.BodyCenter);
        EngineHost.SetKey(KeyCode.LeftControl, false);

        // The behavior is read right after the clicks, with no frame in between.
        Assert.IsType<AttackTargetMoveBehavior>(guardian.AgentAI.Behavior);
        EngineHost.Run(3f);
        // The near buggle is never clicked, yet after 3 s its health must have fallen to 60 or
        // less.
        Assert.InRange(near.CharacterModel.Health, 0f, 60f);
    }

    /// <summary>
    /// The project's layer matrix keeps sensing triggers and projectiles apart, so the venom leaves the
    /// spider's own sensing region and reaches the worker in it.
    /// </summary>
    [Fact]
    public void AHugeSpiderSpitsVenomOutOfItsSensingRegionAtAWorker()
    {
        const int SensingLayer = 11, ProjectilesLayer = 12;
        // The two layers are set to ignore each other before anything is built.
        Physics.IgnoreLayerCollision(SensingLayer, ProjectilesLayer);
        CreaturesKit.Level(CreaturesKit.Worker());
        var venom = EngineHost.CreatePrefab("Venom");
        venom.layer = ProjectilesLayer;
        venom.AddComponent<SphereCollider>().radius = 0.1f;
        venom.AddComponent<Rigidbody>().useGravity = false;
        // Only characters matching the Worker AI type are listed as the venom's targets.
        venom.AddComponent<ProjectileObjectComponent>().targetCharacters.predicates = new[] { new CharacterPredicate { aiTypes = new[] { AIType.Worker } } };
        CreaturesKit.Creature<HugeSpiderComponent>("HugeSpider", CreaturesKit.At(8, 4), spider =>
        {
            spider.attackSource.localPosition = new Vector3(0f, 0.5f, 1f);
            spider.spiderAttacks = new[] { new HugeSpiderComponent.SpiderAttack { attackObjectPrefab = venom, attackClip = Kit.Clip("spit", 0.5f),
                attackMode = LookAtCharactersInTriggerComponent.TrackingMode.Closest } };
            var sensing = spider.headLookAt.charactersSensingTriggerEvents;
            sensing.gameObject.layer = SensingLayer;
            // The spider's sensing trigger is put on the sensing layer and its box is widened to
            // 12 by 12, so the worker spawned below is inside it.
            sensing.GetComponent<BoxCollider>().size = new Vector3(12f, 2f, 12f);
        });
        var worker = Kit.Spawn(CharacterType.MimsWorker, CreaturesKit.At(8, 8));
        // IsAutonomous is turned off on the target worker.
        worker.AgentAI.IsAutonomous.Value = false;

        EngineHost.Run(6f);

        Assert.True(worker.CharacterModel.Health < 100f);
    }

    [Fact]
    public void AProjectileWhoseTargetsMatchNobodyPassesThroughAWorker()
    {
        CreaturesKit.Level(CreaturesKit.Worker());
        var shot = EngineHost.CreatePrefab("Shot");
        shot.AddComponent<SphereCollider>().radius = 0.1f;
        shot.AddComponent<Rigidbody>().useGravity = false;
        // With no predicates and resultTrueWhenNoPredicates false, the shot's target list matches
        // no character at all.
        shot.AddComponent<ProjectileObjectComponent>().targetCharacters.resultTrueWhenNoPredicates = false;
        var shooter = Kit.Spawn(CharacterType.MimsWorker, CreaturesKit.At(2, 2));
        var worker = Kit.Spawn(CharacterType.MimsWorker, CreaturesKit.At(8, 8));
        worker.AgentAI.IsAutonomous.Value = false;
        EngineHost.Step(0.02f);

        // The copy is placed between the shooter and the worker, half a unit above the ground, and
        // is given its shooter before any frame runs.
        var flying = (GameObject)Object.Instantiate(shot, CreaturesKit.At(8, 6) + Vector3.up * 0.5f, Quaternion.identity);
        flying.GetComponent<ProjectileObjectComponent>().Initialize(shooter);
        EngineHost.Run(1.5f);

        Assert.Equal(100f, worker.CharacterModel.Health);
    }

    [Fact]
    public void AWebExplosionWebsTheCharactersAroundItButNotTheIgnoredOnes()
    {
        CreaturesKit.Level(CreaturesKit.Worker(), CreaturesKit.Bear());
        var web = EngineHost.CreatePrefab("Web");
        web.AddComponent<WebComponent>();
        var worker = Kit.Spawn(CharacterType.MimsWorker, CreaturesKit.At(8, 8));
        Kit.Spawn(CharacterType.Bear, CreaturesKit.At(9, 8));
        EngineHost.Step(0.02f);
        // The explosion is built inside EngineHost.Build, so its position, web prefab, layer mask
        // and ignored characters are all set before its Awake and OnEnable run.
        EngineHost.Build(() =>
        {
            var explosion = new GameObject("WebExplosion").AddComponent<WebExplodingComponent>();
            explosion.transform.position = (CreaturesKit.At(8, 8) + CreaturesKit.At(9, 8)) / 2f;
            explosion.webPrefab = web;
            // The mask holds only the bit of the characters layer.
            explosion.layerMask = 1 << Kit.CharactersLayer;
            explosion.ignoredCharacters.predicates = new[] { new CharacterPredicate { characterTypes = new[] { CharacterType.Bear } } };
        });
        EngineHost.Step(0.02f);

        var webs = Object.FindObjectsOfType<WebComponent>();
        Assert.NotEmpty(webs);
        // Every web must lie within 0.1 of the worker, so no web was made for the ignored bear
        // next to it.
        Assert.All(webs, w => Assert.True(Vector3.Distance(w.transform.position, worker.Position) < 0.1f));
    }

    [Fact]
    public void AWebSpitThrownAtATargetThatIsNoCharacterFliesToItAndBurstsThere()
    {
        CreaturesKit.Level(CreaturesKit.Worker());
        var spit = EngineHost.CreatePrefab("Spit");
        spit.AddComponent<SphereCollider>().radius = 0.1f;
        spit.AddComponent<Rigidbody>();
        spit.AddComponent<WebSpitComponent>().spitExplosionPrefab = EngineHost.CreatePrefab("Burst");
        var spitter = Kit.Spawn(CharacterType.MimsWorker, CreaturesKit.At(4, 8));
        // The target is assigned inside the builder, and the lambda writes to this local variable.
        IAttackTarget target = null;
        EngineHost.Build(() =>
        {
            var crate = new GameObject("Crate");
            crate.transform.position = CreaturesKit.At(8, 8) + Vector3.up * 0.5f;
            crate.AddComponent<BoxCollider>();
            target = crate.AddComponent<SimpleAttackTargetComponent>();
        });
        EngineHost.Step(0.02f);

        // The spit starts one unit above the ground, between the spitter and the crate; the crate
        // has only a SimpleAttackTargetComponent and no character.
        AttackObjectComponent.InstantiateAttackObject(spit, spitter, target, 1, CreaturesKit.At(5, 8) + Vector3.up, Quaternion.identity);
        EngineHost.Run(1f);

        // The copy of the burst prefab is looked up by its name with "(Clone)" added.
        var burst = GameObject.Find("Burst(Clone)");
        Assert.True(Vector3.Distance(burst.transform.position, target.Position.Vector3) < 1f, "burst at " + burst.transform.position);
    }

    [Fact]
    public void AnEvilPlantsFastSeedsLandOnTheGroundAndDoNotSinkIntoIt()
    {
        var plantPrefab = CreaturesKit.EvilPlant();
        var model = plantPrefab.GetComponent<AnimalModelComponent>();
        model.mouth = new GameObject("Mouth").transform;
        // The mouth is parented under the prefab, so it belongs to the prefab and is copied with
        // it, one unit above the plant's origin.
        model.mouth.parent = plantPrefab.transform;
        model.mouth.localPosition = new Vector3(0f, 1f, 0f);
        var seed = EngineHost.CreatePrefab("Seed");
        seed.AddComponent<SphereCollider>().radius = 0.05f;
        seed.AddComponent<Rigidbody>();
        plantPrefab.GetComponent<EvilPlantCharacterComponent>().spitObjectPrefab = seed;
        plantPrefab.GetComponent<EvilPlantCharacterComponent>().dropWalkableMask = new Pathfinding.TagMask(1, 1);
        CreaturesKit.Level(plantPrefab);
        var plant = Kit.Spawn(CharacterType.CarnivorousPlant, CreaturesKit.At(8, 8));
        EngineHost.Step(0.02f);

        // SpitObject is called four times directly, so four seeds are expected.
        for (int i = 0; i < 4; i++)
        {
            plant.AgentRoot.GetComponent<EvilPlantCharacterComponent>().SpitObject();
        }
        var lowest = new Dictionary<Rigidbody, float>();
        for (int i = 0; i < 500; i++)
        {
            EngineHost.Step(0.02f);
            // Only seed copies inside the square of 9.5 around the origin are sampled; seeds
            // outside it are not counted.
            foreach (var body in Object.FindObjectsOfType<Rigidbody>().Where(b => b.name == "Seed(Clone)" && Mathf.Abs(b.position.x) < 9.5f && Mathf.Abs(b.position.z) < 9.5f))
            {
                // The lowest height seen is kept for each seed; on its first sighting the seed's
                // current height is its own minimum.
                lowest[body] = Mathf.Min(body.position.y, lowest.TryGetValue(body, out var y) ? y : body.position.y);
            }
        }

        // All four seeds must have been seen inside the square, and none may have gone down to 0
        // or below.
        Assert.Equal(4, lowest.Count);
        Assert.All(lowest.Values, y => Assert.True(y > 0f, "a seed sank to " + y));
    }

    /// <summary>
    /// Damage reaches each creature through its body segment; the spider dies though nobody is near it.
    /// </summary>
    [Theory]
    [InlineData("Dragon")]
    [InlineData("HugeSpider")]
    [InlineData("EvilWorm")]
    [InlineData("EvilPlant")]
    public void ASpecialCreatureAtZeroHealthDiesAndLeavesItsRemains(string name)
    {
        // The level holds only the evil plant prefab; this is the only case that needs a prefab,
        // because it is spawned through Kit.Spawn, while the other three creatures are built
        // directly.
        CreaturesKit.Level(CreaturesKit.EvilPlant());
        var position = CreaturesKit.At(8, 12);
        var root = name == "Dragon" ? CreaturesKit.Creature<DragonComponent>(name, position).gameObject
            : name == "HugeSpider" ? CreaturesKit.Creature<HugeSpiderComponent>(name, position).gameObject
            : name == "EvilWorm" ? CreaturesKit.Worm(position).gameObject
            : Kit.Spawn(CharacterType.CarnivorousPlant, position).AgentRoot;
        EngineHost.Step(0.02f);

        // The attack target is looked up in the children, and two hits of 60 bring the creature to
        // zero health.
        var target = root.GetComponentInChildren<AttackTargetComponent>().AttackTarget;
        target.SufferDamage(60);
        target.SufferDamage(60);
        EngineHost.Run(3f);

        // The root is compared to null once it has been destroyed.
        Assert.True(root == null);
        // The remains are looked up as the creature's name followed by "Remains(Clone)".
        Assert.NotNull(GameObject.Find(name + "Remains(Clone)"));
    }

    [Fact]
    public void AWorkerTiredAndWoundedIsStillSentOnWhenRested()
    {
        CreaturesKit.Level(CreaturesKit.Worker());
        var worker = Kit.Spawn(CharacterType.MimsWorker, CreaturesKit.At(8, 8));
        var goTo = new GameObject("Hospital").AddComponent<OnCharacterStatusGoToComponent>();
        // An empty predicate array is given as the component's targets.
        goTo.targets = new CharacterPredicatesCollection { predicates = new CharacterPredicate[0] };
        // The component reacts both to exhaustion and to wounds, once a status has lasted 0.5 s.
        goTo.onExhausted = goTo.onWounded = true;
        goTo.timeOfStatusToActivate = 0.5f;
        goTo.transform.position = CreaturesKit.At(3, 8);
        EngineHost.Step(0.02f);

        worker.CharacterModel.Health -= 10f;
        // Stamina drops to zero and is restored at once, while the loss of 10 health is kept.
        worker.CharacterModel.Stamina = 0f;
        worker.CharacterModel.Stamina = worker.CharacterModel.MaxStamina;
        EngineHost.Run(1f);

        // After 1 s, which is 50 frames, the worker must be in GoToBehavior.
        Assert.IsType<GoToBehavior>(worker.AgentAI.Behavior);
    }
}
