/*
 * Turns biomass into whole units of energy on a timer and hands them to the energy requests
 * manager. It also runs a level-upgrade chain that changes how much energy each cycle yields. Each
 * OnUpdate advances the pending upgrade, then produces, then consumes, so energy made in a frame
 * can be handed out in that same frame. Storage holds at most maxEnergyStorageSpace units, and the
 * fractional part of each cycle's output is banked in OverProduction until it adds up to a whole
 * unit. A level change rebuilds the upgrade progress state and then the orders menu, whose upgrade
 * button is bound to that state.
 */
using GameConfig;
using System;
using UnityEngine;

public class Generator : Structure
{
    private int currentEnergyStorage;
    /// <summary>
    /// Cap on stored whole units. Production is skipped while storage sits at this value, and any
    /// whole output above it from a cycle is dropped at the cap.
    /// </summary>
    private int maxEnergyStorageSpace = 2;

    /// <summary>
    /// Seconds accumulated toward the next cycle. It can stay at or above
    /// UnitOfEnergyProductionTime while that cycle's biomass charge waits to be paid.
    /// </summary>
    private float currentEnergyProductionTime;
    private IEnergyRequestsManager energyRequestsManager;
    private IBioMassStorageManager bioMassStorageManager;
    private float newEnergyTime;
    /// <summary>
    /// Exposed read-only through IsWorking and written here with SetByPassReadOnly. It is set to
    /// false when the generator is off, full or short of biomass, and to true once a cycle has been
    /// paid.
    /// </summary>
    private ValueObject<bool> isWorking;
    private OrdersMenuModelProvider ordersMenuModelProvider;

    /// <param name='unitOfEnergyProductionTime'>
    /// Time which will have to pass before new "unit of energy" is generated
    /// </param>
    /// <param name='unitOfEnergyProductionCost'>
    /// Cost of "energy unit" in biomass
    /// </param>
    public Generator(GameObject gameObject, StructureOrientation orientation, IStructurePrebuildData prebuildData,
        IVector3 notificationPosition,
        float unitOfEnergyProductionTime, int unitOfEnergyProductionCost,
        TechnologyName[] levelUpgradesTechNames, float[] upgradeTimeToNextLevel, float[] productionRatioBylevel)
        : base(gameObject, orientation, prebuildData)
    {
        isWorking = new ValueObject<bool>(this, true);

		if (notificationPosition == null)
		{
			throw new ArgumentNullException("notificationPosition");
		}

        BioMassNotification = GameRoot.Instance.NotificationCenter.GetBioMassNotification(notificationPosition);

        ProductionRatioByLevel = productionRatioBylevel;

        LevelUpgradesTechnologyNames = levelUpgradesTechNames;

        UpgradeTimeToNextLevel = upgradeTimeToNextLevel;
        // There is one upgrade technology per step, so two technology names give levels 1 to 3 and
        // a MaxLevel of 3.
        MaxLevel = LevelUpgradesTechnologyNames.Length + 1;
        Level = 1;
        // Subscribed before the first upgrade state is built, so later level changes rebuild the
        // upgrade state and the menu.
        LevelChanged += Level_Changed;

        // Must run before RecreateOrdersMenus so the first menu gets its upgrade button.
        RecreateNextLevelUpgradeProgressState();

        ProductionRatioByLevel = productionRatioBylevel;
        UnitOfEnergyProductionTime = unitOfEnergyProductionTime;
        UnitOfEnergyProductionCost = unitOfEnergyProductionCost;

        energyRequestsManager = GameRoot.Instance.ResourcesManager.EnergyRequestsManager;
        bioMassStorageManager = GameRoot.Instance.ResourcesManager.BioMassStorageManager;

        IsProducingEnergyGUIModel = new OnOffControlGUIModel();
        IsProducingEnergyGUIModel.IsOn = true;

        // The provider must exist before RecreateOrdersMenus, which writes the new menu into it.
        ordersMenuModelProvider = new OrdersMenuModelProvider(this);
        OrdersMenuModelProvider = ordersMenuModelProvider;

        RecreateOrdersMenus();

        ordersMenuModelProvider.OrdersMenuModel = MainOrdersMenuModel;
        OrdersMenuModelProvider.Reseted += OrdersMenuModelProvider_Reseted;

        // Both are read on every production cycle, so they must be set before the first OnUpdate.
        ElectricityUpgrade = GameRoot.Instance.UpgradesManager.TechnologyElectricity;
        ElectricityUpgradeData = GameRoot.Instance.TechnologyDataManager.GetTechnologyData(TechnologyName.TechnologyElectricity);
    }

    private OnOffControlGUIModel IsProducingEnergyGUIModel { get; set; }
    private float[] ProductionRatioByLevel { get; set; }

    private float OverProduction { get; set; }
    private float UnitOfEnergyProductionTime { get; set; }
    private int UnitOfEnergyProductionCost { get; set; }
    private ShowHideNotificationObject BioMassNotification { get; set; }

    public IValueObject<bool> IsWorking
    {
        get
        {
            return isWorking;
        }
    }

    private IOrdersMenuModel MainOrdersMenuModel { get; set; }
    private TechnologyName[] LevelUpgradesTechnologyNames { get; set; }
    private float[] UpgradeTimeToNextLevel { get; set; }
    private int MaxLevel { get; set; }
    private UpgradeTimeBasedProgressState ElectricityUpgrade { get; set; }
    private TechnologyData ElectricityUpgradeData { get; set; }

    private TechnologyConditionTimeBasedProgressState NextLevelUpgradeProgressState { get; set; }

    /// <summary>
    /// Rebuilds the upgrade state first, because CreateMainOrdersMenuModel reads
    /// NextLevelUpgradeProgressState to decide whether to add the upgrade button and which state it
    /// tracks.
    /// </summary>
    private void Level_Changed(object sender, ValueChangedEventArgs<int> args)
    {
        RecreateNextLevelUpgradeProgressState();

        RecreateOrdersMenus();
    }

    /// <summary>
    /// When the provider reports a reset, it is pointed back at the current main menu.
    /// </summary>
    private void OrdersMenuModelProvider_Reseted(object sender, EventArgs args)
    {
        ordersMenuModelProvider.OrdersMenuModel = MainOrdersMenuModel;
    }

    private IOrdersMenuModel CreateMainOrdersMenuModel()
    {
        OrdersMenuModel mainOrdersMenuModel = new OrdersMenuModel();
        string captionFormat = GameRoot.Instance.Config.OrdersMenuStructuresCaptionFormat;

        mainOrdersMenuModel.Add(new StructuresCaptionOrdersMenuItem(this));
        mainOrdersMenuModel.Add(new CancelButtonOrdersMenuItem());
        mainOrdersMenuModel.Add(new OrdersMenuModelItem(OrdersMenuGUIModels.OrdersMenuOnOff, IsProducingEnergyGUIModel));
        mainOrdersMenuModel.Add(new DemolishStructureOrdersMenuItem(this));

        // This is null at MaxLevel, so a fully upgraded generator shows no upgrade button.
        if (NextLevelUpgradeProgressState != null)
        {
            StructureTimeBasedUpgradeButtonOrdersMenuItem nextLevelUpgradeOrdersMenuItem = new StructureTimeBasedUpgradeButtonOrdersMenuItem(NextLevelUpgradeProgressState);
            mainOrdersMenuModel.Add(nextLevelUpgradeOrdersMenuItem);
        }

        return mainOrdersMenuModel;
    }

    private void RecreateOrdersMenus()
    {
        // The previous menu is destroyed before a new one replaces it in the provider.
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
            // Unhooks the old state so its Completed event cannot raise Level again after it has
            // been replaced.
            NextLevelUpgradeProgressState.Completed -= NextLevelUpgrade_Completed;
        }

        if (Level >= MaxLevel)
        {
            NextLevelUpgradeProgressState = null;
            return;
        }

        // Indexes by Level - 1. With technology names {A, B}, level 1 waits for A and level 2 for
        // B, while level 3 has already returned above.
        TechnologyName nextLevelTechnologyName = GetStructureNextLevelUpgradeTechnologyname(Level);
        float nextLevelTime = GetStructureNextLevelUpgradeTime(Level);
        NextLevelUpgradeProgressState = new TechnologyConditionTimeBasedProgressState(nextLevelTechnologyName, nextLevelTime);
        NextLevelUpgradeProgressState.Completed += NextLevelUpgrade_Completed;
    }

    private void NextLevelUpgrade_Completed(object sender, EventArgs args)
    {
        // Rebuilding the upgrade state and the menu depends on LevelChanged reacting to this
        // increment.
        Level++;

        SoundInfo upgradeCompletedSound = new SoundInfo(SoundName.UpgradeCompleted, true);
        upgradeCompletedSound.IgnoreTimeScale = true;
        GameRoot.Instance.SoundManager.PlaySound(upgradeCompletedSound);
    }

	public override void OnUpdate(float dTime)
	{
		base.OnUpdate(dTime);

        // Null once MaxLevel is reached.
        if (NextLevelUpgradeProgressState != null)
        {
            NextLevelUpgradeProgressState.Update(dTime);
        }

        UpdateEnergyProduction(dTime);

        UpdateEnergyConsumption(dTime);
	}

    private void UpdateEnergyProduction(float dTime)
    {
        // Carries the leftover fraction from the last cycle into storage as whole units while
        // there is room.
        while(currentEnergyStorage < maxEnergyStorageSpace && OverProduction >= 1f)
        {
            OverProduction -= 1f;
            currentEnergyStorage++;
        }

        // Turning the generator off or filling storage pauses the timer where it is. The loop
        // above still moves banked fractions into storage whenever room appears.
        if (!IsProducingEnergyGUIModel.IsOn || currentEnergyStorage == maxEnergyStorageSpace)
        {
            isWorking.SetByPassReadOnly(false);
            BioMassNotification.Hide();
            return;
        }
        
        // A timer at the threshold means the previous cycle was already credited below. Its
        // biomass is charged here, on the next frame that gets this far.
        if (currentEnergyProductionTime >= UnitOfEnergyProductionTime)
        {
            // Without enough biomass, the timer stays put and the notification shows. No new cycle
            // starts until the charge can be paid.
            if (UnitOfEnergyProductionCost > bioMassStorageManager.CurrentAmmount.Value)
            {
                isWorking.SetByPassReadOnly(false);
                BioMassNotification.Show();

                return;
            }

            bioMassStorageManager.GetSubtracted(UnitOfEnergyProductionCost);

            isWorking.SetByPassReadOnly(true);

            // Subtracting rather than zeroing keeps any overshoot for the next cycle.
            currentEnergyProductionTime -= UnitOfEnergyProductionTime;
        }

        BioMassNotification.Hide();

        currentEnergyProductionTime += dTime;

        if (currentEnergyProductionTime >= UnitOfEnergyProductionTime)
        {
            // Levels past the end of the ratio array reuse its last entry. With ratios {1.5, 2},
            // level 3 reads index 1.
            float energy = ProductionRatioByLevel[Math.Min(Level, ProductionRatioByLevel.Length) - 1];
            if (ElectricityUpgrade.IsUpgraded)
            {
                // values[0] acts as a fractional bonus: an output of 1.5 with a value of 0.5
                // becomes 2.25.
                energy += energy * ElectricityUpgradeData.values[0];
            }
            int wholeNumberEnergy = (int)energy;
            // Continuing the 2.25 example, 2 whole units are added up to the cap and 0.25 is
            // banked. Four such cycles bank one extra unit.
            currentEnergyStorage = Mathf.Min(maxEnergyStorageSpace, currentEnergyStorage + wholeNumberEnergy);
            OverProduction += energy - wholeNumberEnergy;
        }
    }

    private void UpdateEnergyConsumption(float dTime)
    {
        if (currentEnergyStorage == 0)
        {
            return;
        }

        // Nothing is requested from the manager while storage is empty, because of the early
        // return above.
        int energyToConsume = energyRequestsManager.GetCurrentEnergyNeeds();

        if (energyToConsume == 0)
        {
            return;
        }

        // Hands over no more than is stored: a need of 3 with 2 stored consumes 2 and empties
        // storage.
        int consumed = Mathf.Min(energyToConsume, currentEnergyStorage);

        currentEnergyStorage -= consumed;

        energyRequestsManager.ConsumeEnergy(consumed);
    }

    private TechnologyName GetStructureNextLevelUpgradeTechnologyname(int currentLevel)
    {
        // The index is unguarded. It is valid because RecreateNextLevelUpgradeProgressState only
        // calls this while Level < MaxLevel, that is, while Level - 1 <
        // LevelUpgradesTechnologyNames.Length.
        return LevelUpgradesTechnologyNames[currentLevel - 1];
    }

    private float GetStructureNextLevelUpgradeTime(int currentLevel)
    {
        // A missing or short time array yields 0 as the upgrade duration instead of throwing.
        if (UpgradeTimeToNextLevel == null || UpgradeTimeToNextLevel.Length <= currentLevel - 1)
        {
            return 0f;
        }

        return UpgradeTimeToNextLevel[currentLevel - 1];
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Releases the notification obtained from the notification center in the constructor.
        BioMassNotification.Release();
    }
}
