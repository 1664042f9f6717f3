/*
 * Tests research upgrades in a tech lab and raise a PSI tower's level. They drive the player's
 * button presses through TechKit.Press and game time through EngineHost.Run. LevelWithTechLab
 * loads the level and registers upgrade prerequisites for every technology of the lab's menus,
 * which the lab needs when it is built. It then places the lab and steps one frame. Messenger
 * listeners count completion messages, and the results are read back from the GameRoot's managers.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Upgrades researched in a building and structure levels raised.
/// </summary>
public class UpgradeTests : GameTest
{
    /// <summary>
    /// Shared by LevelWithTechLab and the rebuild in the research test, so the replacement lab
    /// stands where the demolished one did.
    /// </summary>
    private static readonly Vector3 LabCell = new Vector3(-4.5f, 0f, -4.5f);

    private static GameRoot LevelWithTechLab()
    {
        var root = Loaded();
        EngineHost.Build(() =>
        {
            foreach (var name in TechKit.TechLabUpgrades)
            {
                TechKit.Prerequisites(name, isUpgrade: true);
            }
            TechKit.Place(TechKit.TechLab(), LabCell);
        });
        EngineHost.Step(0.02f);
        return root;
    }

    [Fact]
    public void AnUpgradeOrderedInTheTechLabCompletesAfterItsTime()
    {
        var root = LevelWithTechLab();
        int completed = 0;
        Messenger.AddListener<UpgradeCompletedMessage>(MessangerMessage.UpgradeCompleted, m => completed++);
        var lab = root.StructuresCollection.GetTechLabs().Single();
        var economic = root.UpgradesManager.TechnologyEconomic;

        // The Technologies press comes first, as the player opens that menu before choosing an
        // upgrade. Each press returns true only when its button is enabled and its action
        // succeeds.
        Assert.True(TechKit.Press(lab, TechLabMenuGUIModels.Technologies));
        Assert.True(TechKit.Press(lab, TechLabMenuGUIModels.TechnologyEconomic));
        // 9.9 seconds leaves the research unfinished and 0.2 more completes it, which pins its
        // time between 9.9 and 10.1 seconds.
        EngineHost.Run(9.9f);
        Assert.False(economic.IsUpgraded);
        EngineHost.Run(0.2f);

        Assert.True(economic.IsUpgraded);
        Assert.Equal(1, completed);
        // Once the research is done the press fails, so the same upgrade cannot be ordered a
        // second time.
        Assert.False(TechKit.Press(lab, TechLabMenuGUIModels.TechnologyEconomic));
    }

    [Fact]
    public void ResearchAdvancesOnlyWhileALabOfItsGroupStands()
    {
        var root = LevelWithTechLab();
        var lab = root.StructuresCollection.GetTechLabs().Single();
        var economic = root.UpgradesManager.TechnologyEconomic;
        TechKit.Press(lab, TechLabMenuGUIModels.Technologies);
        TechKit.Press(lab, TechLabMenuGUIModels.TechnologyEconomic);
        EngineHost.Run(4f);

        lab.Demolish();
        // With no lab of its group standing, 10 more seconds add nothing. After 4 of about 10
        // seconds, progress stays at 0.4 and the upgrade is not done.
        EngineHost.Run(10f);
        Assert.Equal(0, root.StructuresCollection.TechLabsCount);
        Assert.False(economic.IsUpgraded);
        Assert.Equal(0.4f, economic.Progress, 2);

        EngineHost.Build(() => TechKit.Place(TechKit.TechLab(), LabCell));
        // The new lab resumes from 0.4. The remaining 0.6 of 10 seconds is 6 seconds, which
        // finishes within the 6.1-second run.
        EngineHost.Run(6.1f);
        Assert.True(economic.IsUpgraded);
    }

    [Fact]
    public void EveryUpgradeIsFoundUnderItsTechnologyName()
    {
        // The ranges follow the declaration order of TechnologyName, so adding or moving enum
        // members changes which names are picked.
        var names = Enum.GetValues<TechnologyName>().Where(n => n is >= TechnologyName.ChickenInvent and <= TechnologyName.FruitViolet2Invent
            or >= TechnologyName.TransporterCapacityL2 and <= TechnologyName.TransporterSpeedL3 or TechnologyName.TransporterRefuelSpeedUp
            or >= TechnologyName.CheapShot and <= TechnologyName.StrongShot or >= TechnologyName.SkillFruitFreeze and <= TechnologyName.TechnologyVitality).ToArray();
        var root = Loaded();
        EngineHost.Build(() =>
        {
            foreach (var name in names)
            {
                TechKit.Prerequisites(name, isUpgrade: true);
                // Every upgrade is given the same data, and its 3f is the Time asserted below.
                TechKit.Data(name, 0f, 3f).setUpgradeTime = true;
            }
        });
        EngineHost.Step(0.02f);

        var upgrades = names.Select(root.UpgradesManager.GetUpgrade).ToArray();
        // Distinct counts upgrade objects, so two names that map to one upgrade bring the count
        // below 34.
        Assert.Equal(34, upgrades.Distinct().Count());
        Assert.All(upgrades, u => Assert.Equal(3f, u.Time));
        // Assert.Same requires the upgrade's enabled condition to be the very object that holds
        // the prerequisites' fulfilment, not an equal copy.
        Assert.All(names, n => Assert.Same(root.TechnologyPrerequisitesManager.GetPrerequisites(n).IsFulfilled, root.UpgradesManager.GetUpgrade(n).EnabledCondition));
        // CreateMims lies outside every picked range, and looking it up throws GameException.
        Assert.Throws<GameException>(() => root.UpgradesManager.GetUpgrade(TechnologyName.CreateMims));
    }

    [Fact]
    public void ASkillUpgradeRaisesTheWorkersStamina()
    {
        var root = Loaded();
        EngineHost.Build(() => Kit.Characters(Kit.Character(CharacterType.MimsWorker, AIType.Worker)));
        var worker = Kit.Spawn(CharacterType.MimsWorker, new Vector3(2.5f, 0f, -2.5f));
        // Read before the lab exists, so the doubling asserted at the end is measured against the
        // stamina without the skill.
        float stamina = worker.CharacterModel.MaxStamina;
        EngineHost.Build(() =>
        {
            foreach (var name in TechKit.TechLabUpgrades)
            {
                TechKit.Prerequisites(name, isUpgrade: true);
            }
            TechKit.Place(TechKit.TechLab(), LabCell);
        });
        EngineHost.Step(0.02f);
        var lab = root.StructuresCollection.GetTechLabs().Single();

        TechKit.Press(lab, TechLabMenuGUIModels.MimsSkills);
        Assert.True(TechKit.Press(lab, TechLabMenuGUIModels.SkillPositiveHumor));
        EngineHost.Run(10.1f);

        Assert.Equal(2f * stamina, worker.CharacterModel.MaxStamina);
    }

    [Fact]
    public void ATowerLevelNeedsItsTechnologyAndRaisesTheLevelOnce()
    {
        var root = LevelWithTechLab();
        EngineHost.Build(() =>
        {
            // TowerL2's prerequisites get a condition on the TechnologyElectricity upgrade. The
            // translator below supplies the text that this condition shows.
            TechKit.TowerTechnologies().gameObject.AddComponent<UpgradesConditionComponent>().upgradeConditions = new[]
            {
                new UpgradeTechCondition.UpgradeCondition { upgradeName = TechnologyName.TechnologyElectricity }
            };
            TechKit.Place(TechKit.Tower(), new Vector3(-2.5f, 0f, -4.5f));
            var translation = new GameObject("Translation").AddComponent<TechnologyNameTranslatorComponent>();
            translation.technology = TechnologyName.TechnologyElectricity;
            translation.translation = "Electricity";
        });
        EngineHost.Step(0.02f);
        int upgraded = 0;
        Messenger.AddListener<StructureUpgradedMessage>(MessangerMessage.StructureUpgraded, m => upgraded++);
        var lab = root.StructuresCollection.GetTechLabs().Single();
        var tower = root.StructuresCollection.GetPSITowers().Single();
        // Before electricity is researched the tower's upgrade button is disabled, so the press
        // returns false.
        Assert.False(TechKit.Press(tower, OrdersMenuGUIModels.OrdersMenuUpgade));
        var condition = root.TechnologyPrerequisitesManager.GetPrerequisites(TechnologyName.TowerL2).Conditions.OfType<UpgradeTechCondition>().Single();
        Assert.Equal("Electricity", condition.GetText());

        TechKit.Press(lab, TechLabMenuGUIModels.Technologies);
        TechKit.Press(lab, TechLabMenuGUIModels.TechnologyElectricity);
        EngineHost.Run(10.1f);
        Assert.True(TechKit.Press(tower, OrdersMenuGUIModels.OrdersMenuUpgade));
        // The 2.1-second run covers the tower's upgradeTimeToNextLevel of 2 seconds.
        EngineHost.Run(2.1f);

        Assert.Equal(2, tower.Level);
        Assert.Equal(1, upgraded);
        // Level 2 takes the second psiPerLevel entry, 20, as the maximum PSI.
        Assert.Equal(20, root.ResourcesManager.PSIManager.MaxAmmount.Value);
        // The tower has a single level-upgrade technology and is now at level 2, so the upgrade
        // item is gone from its orders menu.
        Assert.DoesNotContain(tower.OrdersMenuModelProvider.OrdersMenuModel.Items, i => i.GUIModelName == OrdersMenuGUIModels.OrdersMenuUpgade.ToString());
    }

    [Fact]
    public void AnUnpoweredTechLabShowsItsElectricityWarning()
    {
        LevelWithTechLab();
        EngineHost.Run(1f);

        // Nothing set up in LevelWithTechLab supplies electricity. The (Clone) suffix is the name
        // Unity gives an instantiated copy of a prefab.
        var warning = UnityEngine.Object.FindObjectsOfType<ShowHideComponent>().Single(c => c.name == "ElectricityNotification(Clone)");
        Assert.True(warning.IsFullyShown);
    }
}
