using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Structures, technologies and spells the upgrade and spell tests add to the example level, set as a
/// level designer would set them in the inspector. Call the scene-object helpers inside EngineHost.Build.
/// </summary>
public static class TechKit
{
    /// <summary>
    /// The technologies of the tech lab's menus, which it needs registered when it is built.
    /// </summary>
    public static readonly TechnologyName[] TechLabUpgrades =
    {
        TechnologyName.TechnologyEconomic, TechnologyName.TechnologyElectricity, TechnologyName.TechnologyFarm,
        TechnologyName.TechnologyVitality, TechnologyName.TechnologyFuturePredictL1, TechnologyName.SkillFruitFreeze,
        TechnologyName.SkillPositiveHumor, TechnologyName.SkillSixthSense, TechnologyName.SkillSuperThrow, TechnologyName.SkillTelephaty
    };

    /// <summary>
    /// A structure prefab (one cell) with its generator.
    /// </summary>
    public static T Structure<T>(string name) where T : StructureGeneratorComponent
    {
        var prefab = EngineHost.CreatePrefab(name);
        prefab.AddComponent<StructurePrebuildDataComponent>();
        return prefab.AddComponent<T>();
    }

    public static GameObject TechLab()
    {
        var lab = Structure<TechLabStructureGeneratorComponent>("TechLab");
        lab.notificationPosition = lab.transform;
        return lab.gameObject;
    }

    /// <summary>
    /// A PSI tower of two levels (TowerL2): command range 6 then 8, PSI 10 then 20, two PSI a second.
    /// </summary>
    public static GameObject Tower()
    {
        var tower = Structure<PSITowerStructureGeneratorComponent>("Tower");
        tower.capsuleLaunchAndReturn = Kit.Clip("capsule", 2f);
        tower.gameObject.AddComponent<Animation>().AddClip(tower.capsuleLaunchAndReturn, "capsule");
        tower.spawnPoint = tower.transform;
        tower.notificationPositions = new[] { tower.transform };
        tower.psiGenerationEffectPrefab = EngineHost.CreatePrefab("PSIEffect");
        tower.psiGenerationSpots = new Transform[0];
        tower.capsuleLaunchSound.soundName = SoundName.UpgradeStarted;
        tower.capsuleLandSound.soundName = SoundName.UpgradeCompleted;
        tower.levelUpgradesTechnologyNames = new[] { TechnologyName.TowerL2 };
        tower.upgradeTimeToNextLevel = new[] { 2f };
        tower.rangePerLevel = new[] { 6f, 8f };
        tower.psiPerLevel = new[] { 10, 20 };
        tower.psiRepplenishNoEnergyMultiplier = 1f;
        return tower.gameObject;
    }

    /// <summary>
    /// The level objects a tower needs: its sounds, CreateMims data and prerequisites; returns TowerL2's.
    /// </summary>
    public static TechnologyPrerequisitesRegisterationComponent TowerTechnologies()
    {
        Sound(SoundName.UpgradeStarted);
        Sound(SoundName.UpgradeCompleted);
        Data(TechnologyName.CreateMims, 1f, 1f);
        Prerequisites(TechnologyName.CreateMims);
        return Prerequisites(TechnologyName.TowerL2);
    }

    /// <summary>
    /// A scene object that places the prefab on the cell under the position when the level starts.
    /// </summary>
    public static void Place(GameObject prefab, Vector3 position)
    {
        var placer = new GameObject("Place" + prefab.name);
        placer.transform.position = position;
        placer.AddComponent<PlaceStructureComponent>().structurePrefab = prefab;
    }

    public static TechnologyPrerequisitesRegisterationComponent Prerequisites(TechnologyName name, bool isUpgrade = false)
    {
        var registration = new GameObject("Prerequisites" + name).AddComponent<TechnologyPrerequisitesRegisterationComponent>();
        registration.technologyName = name;
        registration.isUpgrade = isUpgrade;
        return registration;
    }

    public static TechnologyDataComponent Data(TechnologyName name, params float[] values)
    {
        var data = new GameObject("Data" + name).AddComponent<TechnologyDataComponent>();
        data.technologyName = name;
        data.data.values = values;
        return data;
    }

    public static void Sound(SoundName name)
    {
        var sound = new GameObject("Sound" + name).AddComponent<RegisterSoundNameComponent>();
        sound.soundName = name;
        sound.audioClip = AudioClip.Create(name.ToString(), 100, 1, 100, false);
    }

    /// <summary>
    /// A spell button of the level: the spell's prerequisites with a PSI cost, then its GUI model component.
    /// </summary>
    public static SpellGUIModelComponent Spell(TechnologyName name, SpellsGUIModels button, SpellGUIModelComponent.SpellRangeType rangeType,
        GameObject prefab, int psi)
    {
        Prerequisites(name).gameObject.AddComponent<PSICostComponent>().psi = psi;
        var spell = new GameObject("Spell" + name).AddComponent<SpellGUIModelComponent>();
        spell.technologyName = name;
        spell.registerSpellGUIModel = button;
        spell.spellRangeType = rangeType;
        spell.spellCooldown = 3f;
        spell.spellePrefab = prefab;
        return spell;
    }

    /// <summary>
    /// The player's click on a button of the structure's open orders menu; false when the button is disabled.
    /// </summary>
    public static bool Press(IStructure structure, Enum button)
    {
        var item = structure.OrdersMenuModelProvider.OrdersMenuModel.Items.Single(i => i.GUIModelName == button.ToString());
        return Press(item.GUIModel);
    }

    /// <summary>
    /// The player's click on the control bound to the model, which acts only while the model is enabled.
    /// </summary>
    public static bool Press(GUIModel model)
    {
        var enabled = model.GetBinding<IEnabledBinding>();
        return (enabled == null || enabled.Enabled) && model.GetBinding<IActionBinding>().DoAction();
    }
}
