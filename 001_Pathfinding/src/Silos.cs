/*
 * Models a biomass storage structure that gains capacity by levelling up. Below the maximum level
 * it holds a time-based upgrade tied to a technology; completing it raises Level, and the
 * level-change handler resizes the registered storage, builds the next upgrade state and rebuilds
 * the orders menu. Storage is reported to the biomass storage manager as differences against
 * AddedStorageSpace.
 */
using System;
using UnityEngine;
using System.Linq;

/// <summary>
/// Хранилища биомассы
/// </summary>
public class Silos : Structure
{
    #region Fields

    /// <summary>
    /// Capacity per level, indexed by Level - 1; levels past the end of the array reuse the last
    /// entry.
    /// </summary>
    private int[] StorageSpaceByLevel { get; set; }

    private TechnologyName[] LevelUpgradesTechnologyNames { get; set; }

    private float[] UpgradeTimeToNextLevel { get; set; }

    /// <summary>
    /// Capacity this structure currently contributes to the biomass storage manager, used as the
    /// baseline for the next difference.
    /// </summary>
    private int AddedStorageSpace { get; set; }

    private OrdersMenuModelProvider ordersMenuModelProvider;

    private IOrdersMenuModel MainOrdersMenuModel { get; set; }

    /// <summary>
    /// One more than the number of upgrade technologies: with two technology names the levels run
    /// from 1 to 3.
    /// </summary>
    private int MaxLevel { get; set; }

    /// <summary>
    /// Null once Level reaches MaxLevel, which also keeps the upgrade button out of the menu.
    /// </summary>
    private TechnologyConditionTimeBasedProgressState NextLevelUpgradeProgressState { get; set; }

    #endregion

    #region .ctor

    public Silos(GameObject gameObject, StructureOrientation orientation, IStructurePrebuildData prebuildData, TechnologyName[] levelUpgradesTechNames, float[] upgradeTimeToNextLevel, int[] storageSpaceByLevel)
        : base(gameObject, orientation, prebuildData)
    {
        StorageSpaceByLevel = storageSpaceByLevel;

        LevelUpgradesTechnologyNames = levelUpgradesTechNames;

        UpgradeTimeToNextLevel = upgradeTimeToNextLevel;

        MaxLevel = LevelUpgradesTechnologyNames.Length + 1;

        Level = 1;

        // Subscribed after Level is set to 1, so the initial assignment does not reach
        // Level_Changed.
        LevelChanged += Level_Changed;

        // Must run before the menus are built, since the menu adds its upgrade button only when
        // this state exists.
        RecreateNextLevelUpgradeProgressState();

        ordersMenuModelProvider = new OrdersMenuModelProvider(this);

        OrdersMenuModelProvider = ordersMenuModelProvider;

        RecreateOrdersMenus();

        ordersMenuModelProvider.OrdersMenuModel = MainOrdersMenuModel;

        OrdersMenuModelProvider.Reseted += OrdersMenuModelProvider_Reseted;
    }

    #endregion

    #region Private Stuff

    /// <summary>
    /// Whenever the provider is reset, the main menu is shown again.
    /// </summary>
    private void OrdersMenuModelProvider_Reseted(object sender, System.EventArgs args)
    {
        ordersMenuModelProvider.OrdersMenuModel = MainOrdersMenuModel;
    }

    private IOrdersMenuModel CreateMainOrdersMenuModel()
    {
        OrdersMenuModel model = new OrdersMenuModel();

        string generalMenuText = GameRoot.Instance.Config.OrdersMenuStructuresCaptionFormat;

        model.Add(new StructuresCaptionOrdersMenuItem(this));

        model.Add(new CancelButtonOrdersMenuItem());

        model.Add(new DemolishStructureOrdersMenuItem(this));

        if (NextLevelUpgradeProgressState != null)
        {
            StructureTimeBasedUpgradeButtonOrdersMenuItem progressItem = new StructureTimeBasedUpgradeButtonOrdersMenuItem(NextLevelUpgradeProgressState);
            model.Add(progressItem);
        }

        return model;
    }

    private void RecreateOrdersMenus()
    {
        if (MainOrdersMenuModel != null)
        {
            MainOrdersMenuModel.Destroy();
        }

        MainOrdersMenuModel = CreateMainOrdersMenuModel();

        ordersMenuModelProvider.OrdersMenuModel = MainOrdersMenuModel;
    }

    private void RecreateNextLevelUpgradeProgressState()
    {
        if (NextLevelUpgradeProgressState != null)
        {
            // Detaches the old state so a stale upgrade cannot raise Level a second time.
            NextLevelUpgradeProgressState.Completed -= NextLevelUpgrade_Completed;
        }

        if (Level >= MaxLevel)
        {
            NextLevelUpgradeProgressState = null;
        }
        else
        {
            // Level 1 uses the first technology name, Level 2 the second, and so on.
            TechnologyName technologyName = GetStructureNextLevelUpgradeTechnologyname(Level);

            float time = GetStructureNextLevelUpgradeTime(Level);

            NextLevelUpgradeProgressState = new TechnologyConditionTimeBasedProgressState(technologyName, time);

            NextLevelUpgradeProgressState.Completed += NextLevelUpgrade_Completed;
        }
    }

    private void NextLevelUpgrade_Completed(object sender, EventArgs args)
    {
        // Raising Level drives the storage, upgrade and menu refresh through Level_Changed.
        Level++;

        SoundInfo soundInfo = new SoundInfo(SoundName.UpgradeCompleted, true);

        soundInfo.IgnoreTimeScale = true;

        GameRoot.Instance.SoundManager.PlaySound(soundInfo);
    }

    protected override void OnSetPlacementData(Cell cell)
    {
        base.OnSetPlacementData(cell);

        UpdateStorageSpace();
    }

    protected override void OnClearPlacementData()
    {
        // Returns everything this silo added and zeroes the baseline, so a later placement adds
        // the full amount again.
        GameRoot.Instance.ResourcesManager.BioMassStorageManager.RemoveStorageSpace(AddedStorageSpace);

        AddedStorageSpace = 0;

        base.OnClearPlacementData();
    }

    private void Level_Changed(object sender, ValueChangedEventArgs<int> args)
    {
        UpdateStorageSpace();

        RecreateNextLevelUpgradeProgressState();

        RecreateOrdersMenus();
    }

    private void UpdateStorageSpace()
    {
        // Clamps to the last configured level: with {100, 250} and Level 3 the index is 1, giving
        // 250; an empty array gives -1 and nothing changes.
        int levelIndex = Mathf.Min(StorageSpaceByLevel.Length, Level) - 1;

        if (levelIndex < 0)
        {
            return;
        }

        int newStorageSpace = StorageSpaceByLevel[levelIndex];

        // Only the difference is applied: going from 100 to 250 adds 150, while a smaller entry
        // removes the shortfall.
        int storageSpaceOffset = newStorageSpace - AddedStorageSpace;

        AddedStorageSpace = newStorageSpace;

        if (storageSpaceOffset >= 0)
        {
            GameRoot.Instance.ResourcesManager.BioMassStorageManager.AddStorageSpace(storageSpaceOffset);
        }
        else
        {
            GameRoot.Instance.ResourcesManager.BioMassStorageManager.RemoveStorageSpace(-storageSpaceOffset);
        }
    }

    #endregion

    #region Protected Methods

    public override void OnUpdate(float dTime)
    {
        base.OnUpdate(dTime);

        if (NextLevelUpgradeProgressState != null)
        {
            NextLevelUpgradeProgressState.Update(dTime);
        }
    }

    #endregion

    private TechnologyName GetStructureNextLevelUpgradeTechnologyname(int currentLevel)
    {
        return LevelUpgradesTechnologyNames[currentLevel - 1];
    }

    private float GetStructureNextLevelUpgradeTime(int currentLevel)
    {
        // A missing or too short time array yields 0 seconds for that upgrade rather than an index
        // error.
        if (UpgradeTimeToNextLevel == null || UpgradeTimeToNextLevel.Length <= currentLevel - 1)
        {
            return 0f;
        }

        return UpgradeTimeToNextLevel[currentLevel - 1];
    }
}
