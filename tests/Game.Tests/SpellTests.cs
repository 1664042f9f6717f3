/*
 * Tests spells on the example level. LevelWithSpell adds a worker, a PSI tower with its
 * technologies, the spell's data and its button, spawns a worker, and runs 5.5 s so that PSI
 * reaches 10. A test presses the spell button through TechKit.Press. For ranged and positioned
 * spells, the next Kit.Click picks the target, while a global spell is cast by the press itself.
 * The tests then check PSI, the cooldown, health and effects, using a SpellCasted listener to
 * count casts.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Spells: the spell button, the click in a command range, the cast, its costs and cooldown, and the effects.
/// </summary>
public class SpellTests : GameTest
{
    /// <summary>
    /// This point is inside the tower's command range of 6. The tower stands at (-2.5, -4.5), so dx
    /// is 3, dz is 2, and the distance is about 3.6.
    /// </summary>
    private static readonly Vector3 WorkerPosition = new Vector3(0.5f, 0f, -2.5f);

    /// <summary>
    /// The example level with a worker, a PSI tower (command range 6, PSI 10) and the spell; PSI filled.
    /// </summary>
    private static ICharacter LevelWithSpell(TechnologyName name, SpellsGUIModels button, SpellGUIModelComponent.SpellRangeType rangeType,
        GameObject prefab, float[] data, params GameObject[] characters)
    {
        Loaded();
        EngineHost.Build(() =>
        {
            // Prepend puts the plain worker first, followed by any extra character prefabs the
            // test passes in.
            Kit.Characters(characters.Prepend(Kit.Character(CharacterType.MimsWorker, AIType.Worker)).ToArray());
            TechKit.TowerTechnologies();
            TechKit.Place(TechKit.Tower(), new Vector3(-2.5f, 0f, -4.5f));
            TechKit.Data(name, data);
            // Each cast in these tests takes PSI from 10 to 6, which matches the 4 passed here.
            TechKit.Spell(name, button, rangeType, prefab, 4);
        });
        var worker = Kit.Spawn(CharacterType.MimsWorker, WorkerPosition);
        EngineHost.Run(5.5f);
        return worker;
    }

    private static GameObject ReplenishPrefab()
    {
        var replenish = EngineHost.CreatePrefab("ReplenishSpell").AddComponent<ReplenishSpellComponent>();
        replenish.range = 2f;
        // The bit mask selects only the characters layer.
        replenish.targetLayer = 1 << Kit.CharactersLayer;
        return replenish.gameObject;
    }

    [Fact]
    public void ReplenishCastBesideAWoundedWorkerHealsItPaysAndStartsTheCooldown()
    {
        var worker = LevelWithSpell(TechnologyName.Replenish, SpellsGUIModels.Replenish, SpellGUIModelComponent.SpellRangeType.Ranged, ReplenishPrefab(), new[] { 0.5f, 0.5f });
        var root = GameRoot.Instance;
        var status = (IStatusAI)worker.AgentAI;
        // The worker takes 40 damage first so the healing can be seen.
        status.SufferDamage(40);
        Assert.True(status.HealthStatus.Health < status.HealthStatus.MaxHealth);
        int casts = 0;
        Messenger.AddListener<SpellCastedMessage>(MessangerMessage.SpellCasted, m => casts++);
        Assert.Equal(10, root.ResourcesManager.PSIManager.CurrentAmmount.Value);

        Assert.True(TechKit.Press(root.GUIModelsManager.GetModel(SpellsGUIModels.Replenish.ToString())));
        // The press moves the user control into the spell-casting state, so the next click targets
        // the spell.
        Assert.IsType<SpellCastingUserControllState>(root.UserControlState);
        Kit.Click(worker.Position);

        Assert.Equal(status.HealthStatus.MaxHealth, status.HealthStatus.Health);
        Assert.Equal(6, root.ResourcesManager.PSIManager.CurrentAmmount.Value);
        Assert.True(UnityEngine.Object.FindObjectOfType<SpellGUIModelComponent>().CooldownState.IsRunning.Value);
        // While the cooldown runs, this second click casts nothing, so the count stays 1.
        Kit.Click(worker.Position);
        Assert.Equal(1, casts);
    }

    [Fact]
    public void ASpellIsCastOnlyInACommandRangeWithItsCostsAtHand()
    {
        var worker = LevelWithSpell(TechnologyName.Replenish, SpellsGUIModels.Replenish, SpellGUIModelComponent.SpellRangeType.Ranged, ReplenishPrefab(), new[] { 0.5f, 0.5f });
        var psi = GameRoot.Instance.ResourcesManager.PSIManager;
        int casts = 0;
        Messenger.AddListener<SpellCastedMessage>(MessangerMessage.SpellCasted, m => casts++);
        TechKit.Press(GameRoot.Instance.GUIModelsManager.GetModel(SpellsGUIModels.Replenish.ToString()));

        // This point lies 8 along x and 10 along z from the tower, about 12.8 away, which is
        // outside the range of 6.
        Kit.Click(new Vector3(5.5f, 0f, 5.5f));
        Assert.Equal(0, casts);
        // Taking 7 from 10 leaves 3, less than the cost of 4. The click inside the range is
        // refused, and PSI stays at 3.
        psi.Sub(7);
        Kit.Click(WorkerPosition);
        Assert.Equal(0, casts);
        Assert.Equal(3, psi.CurrentAmmount.Value);
    }

    [Fact]
    public void HasteQuickensTheCharactersInItsSphereForItsTime()
    {
        var haste = EngineHost.CreatePrefab("HasteSpell").AddComponent<HasteSpellComponent>();
        haste.range = 1.5f;
        haste.targetLayer = 1 << Kit.CharactersLayer;
        var worker = LevelWithSpell(TechnologyName.Haste, SpellsGUIModels.Haste, SpellGUIModelComponent.SpellRangeType.Positioned, haste.gameObject, new[] { 0.5f, 2f });
        // This worker is 7 along x and 4 along z from the first worker, about 8.1 away, which is
        // outside the 1.5 sphere.
        var far = Kit.Spawn(CharacterType.MimsWorker, new Vector3(-6.5f, 0f, 1.5f));

        TechKit.Press(GameRoot.Instance.GUIModelsManager.GetModel(SpellsGUIModels.Haste.ToString()));
        Kit.Click(worker.Position);
        EngineHost.Step(0.02f);

        Assert.Equal(1.5f, worker.CharacterModel.GetSpeedMultiplierForMovement());
        Assert.Equal(1f, far.CharacterModel.GetSpeedMultiplierForMovement());
        EngineHost.Run(2f);
        Assert.Equal(1f, worker.CharacterModel.GetSpeedMultiplierForMovement());
    }

    [Fact]
    public void AGlobalSpellIsCastAtOnceByItsButton()
    {
        var global = EngineHost.CreatePrefab("GlobalReplenishSpell").AddComponent<GlobalReplenishSpellComponent>();
        global.replenishEffect = EngineHost.CreatePrefab("ReplenishEffect");
        var worker = LevelWithSpell(TechnologyName.GlobalReplenish, SpellsGUIModels.GlobalReplenish, SpellGUIModelComponent.SpellRangeType.Global, global.gameObject, new float[0]);
        // Replenish data is also registered, after the level is built.
        EngineHost.Build(() => TechKit.Data(TechnologyName.Replenish, 0.5f, 0.5f));
        var status = (IStatusAI)worker.AgentAI;
        status.SufferDamage(40);

        Assert.True(TechKit.Press(GameRoot.Instance.GUIModelsManager.GetModel(SpellsGUIModels.GlobalReplenish.ToString())));
        // PSI is paid on the press itself, because a global spell needs no click.
        Assert.Equal(6, GameRoot.Instance.ResourcesManager.PSIManager.CurrentAmmount.Value);
        EngineHost.Run(2.6f);

        Assert.Equal(status.HealthStatus.MaxHealth, status.HealthStatus.Health);
    }

    [Fact]
    public void AFantomFacesTheNearestCreepsCarrierAndVanishesAfterItsTime()
    {
        var fantomSpell = EngineHost.CreatePrefab("FantomSpell").AddComponent<FantomSpellComponent>();
        LevelWithSpell(TechnologyName.Fantom, SpellsGUIModels.Fantom, SpellGUIModelComponent.SpellRangeType.Positioned, fantomSpell.gameObject,
            new[] { 3f, 0f }, Kit.Character(CharacterType.MimsFantom, AIType.Worker), Kit.Character(CharacterType.CarnivorousPlant, AIType.CreepsObjectsCarrier));
        var point = new Vector3(-2.5f, 0f, -1.5f);
        // The carrier stands 3 along +x from the cast point, so a yaw of 90 degrees means the
        // fantom faces it.
        Kit.Spawn(CharacterType.CarnivorousPlant, point + new Vector3(3f, 0f, 0f));

        TechKit.Press(GameRoot.Instance.GUIModelsManager.GetModel(SpellsGUIModels.Fantom.ToString()));
        Kit.Click(point);
        EngineHost.Step(0.02f);

        var fantom = GameRoot.Instance.ObjectsManager.CharactersManager.GetCharacters(c => c.CharacterType == CharacterType.MimsFantom).Single();
        Assert.Equal(90f, fantom.Orientation.eulerAngles.y, 1);
        EngineHost.Run(3f);
        Assert.True(fantom.CharacterModel.IsDead);
    }

    [Fact]
    public void AWorkerDisabledWhileATeleportChargesIsLetGoByIt()
    {
        var worker = LevelWithSpell(TechnologyName.Replenish, SpellsGUIModels.Replenish, SpellGUIModelComponent.SpellRangeType.Ranged, ReplenishPrefab(), new[] { 0.5f, 0.5f });
        var teleport = EngineHost.CreatePrefab("TeleportSpell").AddComponent<TeleportSpellComponent>();
        teleport.range = 2f;
        teleport.targetLayer = 1 << Kit.CharactersLayer;
        teleport.targets = new CharacterPredicatesCollection { predicates = new CharacterPredicate[0] };
        teleport.teleportOutVisualPrefab = EngineHost.CreatePrefab("TeleportOut");
        teleport.delayTimeBeforeEffect = 1f;
        // The constraints are saved before the teleport so they can be compared once it lets go.
        var constraints = worker.AgentRoot.rigidbody.constraints;
        // The teleport is placed directly on the worker, without the button. After one step it
        // freezes the worker's body.
        UnityEngine.Object.Instantiate(teleport.gameObject, worker.Position, Quaternion.identity);
        EngineHost.Step(0.02f);
        Assert.Equal(RigidbodyConstraints.FreezeAll, worker.AgentRoot.rigidbody.constraints);

        // The worker is disabled during the 1 s delay before the effect. After 1.5 s its original
        // constraints must be back.
        worker.Enabled = false;
        EngineHost.Run(1.5f);
        worker.Enabled = true;

        Assert.Equal(constraints, worker.AgentRoot.rigidbody.constraints);
    }
}
