/*
 * Runs a structure that takes in fruits and turns bio fruits into biomass in the shared storage,
 * using a per-level ratio. It also runs a chain of timed level upgrades. The constructor wires
 * three things in a fixed order: the on/off GUI model, then the upgrade progress state for level
 * 1, then the orders menu. The menu must come last because it shows an upgrade button only when a
 * progress state exists. After that, OnUpdate ticks the progress state, its Completed event raises
 * Level, and Level_Changed rebuilds both the state and the menu for the new level.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Класс сборщика плодов.
/// </summary>
public class Extractor : Structure, IExtractor
{
    /// <summary>
    /// Событие обновления режима работы.
    /// </summary>
    public event EventHandler<ValueChangedEventArgs<bool>> IsWorkingChanged;

    /// <summary>
    /// Centre of the throwing area. GetThrowingPoint uses radius as the half-size of a square
    /// around it, and GetClosestThrowingPoint uses it as the radius of a circle.
    /// </summary>
    private IVector3 throwingPoint;
    private float radius;
    /// <summary>
    /// Cached from GameRoot once in the constructor; ExtractFruit adds the extracted biomass here.
    /// </summary>
    private IBioMassStorageManager bioMassStorage;

    private OrdersMenuModelProvider ordersMenuModelProvider;

    /// <summary>
    /// Конструктор строения размещённого в мире.
    /// </summary>
    /// <param name="gameObject">Игровой объект в Unity 3d.</param>
    /// <param name="orientation">Ориентации в пространстве.</param>
    /// <param name="prebuildData">Данные строения.</param>
    /// <param name="levelUpgradesTechNames">Технологии-улучшения уровней.</param>
    /// <param name="upgradeTimeToNextLevel">Время улучшений уровней.</param>
    /// <param name="extractionRatioPerLevel">Множители извлечения биомассы по уровням.</param>
    /// <param name="throwingPoint">Точка швыряния фруктов.</param>
    /// <param name="radius">Радиус швыряния фруктов.</param>
    public Extractor(GameObject gameObject, StructureOrientation orientation, IStructurePrebuildData prebuildData, TechnologyName[] levelUpgradesTechNames, float[] upgradeTimeToNextLevel, float[] extractionRatioPerLevel, IVector3 throwingPoint, float radius)
        : base(gameObject, orientation, prebuildData)
    {
        IsWorkingGUIModel = new OnOffControlGUIModel();
        // The handler is attached before IsOn is set, so the initial switch-on passes through
        // IsWorkingOnOffIsOn_Changed; IsWorkingChanged cannot have outside subscribers yet during
        // construction.
        IsWorkingGUIModel.OnOffBinding.IsOnChanged += IsWorkingOnOffIsOn_Changed;
        IsWorkingGUIModel.IsOn = true;

        ExtractionRatioPerLevel = extractionRatioPerLevel;

        this.throwingPoint = throwingPoint;
        this.radius = radius;

        bioMassStorage = GameRoot.Instance.ResourcesManager.BioMassStorageManager;

        //Апгрейды.
        LevelUpgradesTechnologyNames = levelUpgradesTechNames;
        UpgradeTimeToNextLevel = upgradeTimeToNextLevel;
        // One more level than there are upgrade technologies: with 2 names, levels run from 1 to
        // 3, and level L upgrades through name index L - 1.
        MaxLevel = LevelUpgradesTechnologyNames.Length + 1;
        Level = 1;
        // Subscribed after Level is set to 1, so the state for level 1 is built by the explicit
        // call that follows.
        LevelChanged += Level_Changed;
        RecreateNextLevelUpgradeProgressState();

        //Меню.
        ordersMenuModelProvider = new OrdersMenuModelProvider(this);
        OrdersMenuModelProvider = ordersMenuModelProvider;

        // Needs NextLevelUpgradeProgressState to be built first, since CreateMainOrdersMenuModel
        // reads it.
        RecreateOrdersMenus();
        ordersMenuModelProvider.OrdersMenuModel = MainOrdersMenuModel;
        // When the provider is reset, the handler puts the current main menu back on it.
        OrdersMenuModelProvider.Reseted += OrdersMenuModelProvider_Reseted;
    }

    /// <summary>
    /// Модель главного меню.
    /// </summary>
    private IOrdersMenuModel MainOrdersMenuModel { get; set; }

    /// <summary>
    /// Множители извлечения биомассы по уровням.
    /// </summary>
    private float[] ExtractionRatioPerLevel { get; set; }

    /// <summary>
    /// Технологии-улучшения уровней.
    /// </summary>
    private TechnologyName[] LevelUpgradesTechnologyNames { get; set; }

    /// <summary>
    /// Время улучшений уровней.
    /// </summary>
    private float[] UpgradeTimeToNextLevel { get; set; }

    /// <summary>
    /// Максимальный уровень
    /// </summary>
    private int MaxLevel { get; set; }

    /// <summary>
    /// Прогресс следующего улучшения.
    /// </summary>
    private TechnologyConditionTimeBasedProgressState NextLevelUpgradeProgressState { get; set; }

    #region Управление работой

    /// <summary>
    /// Возвращает режим работы.
    /// </summary>
    public bool IsWorking
    {
        get
        {
            return IsWorkingGUIModel.IsOn;
        }
    }

    /// <summary>
    /// Модель включения и выключения.
    /// </summary>
    private OnOffControlGUIModel IsWorkingGUIModel { get; set; }

    #endregion 

    /// <summary>
    /// Проверяет готов ли строение принять фрукт.
    /// </summary>
    /// <returns></returns>
    public bool CanReceiveFruits()
    {
        // Fruits are accepted only while switched on and while the biomass storage still has room.
        return IsWorking && !GameRoot.Instance.ResourcesManager.BioMassStorageManager.IsFull;
    }

    #region Обработчики событий

    #region IsWorkingOnOffIsOn_Changed
    /// <summary>
    /// Переключает режим работы.
    /// </summary>
    private void IsWorkingOnOffIsOn_Changed(object sender, ValueChangedEventArgs<bool> e)
    {
        if (IsWorkingChanged != null)
        {
            // Re-raised with the extractor as sender and the new on/off value.
            IsWorkingChanged(this, new ValueChangedEventArgs<bool>(e.Value));
        }
    }
    #endregion

    #region OrdersMenuModelProvider_Reseted
    private void OrdersMenuModelProvider_Reseted(object sender, EventArgs args)
    {
        ordersMenuModelProvider.OrdersMenuModel = MainOrdersMenuModel;
    }
    #endregion

    #endregion

    #region Компоненты моделей и представлений

    #region MainOrdersMenuModel

    /// <summary>
    /// Метод создания модели меню игрока.
    /// </summary>
    /// <returns></returns>
    private IOrdersMenuModel CreateMainOrdersMenuModel()
    {
        OrdersMenuModel result = new OrdersMenuModel();

        string caption = GameRoot.Instance.Config.OrdersMenuStructuresCaptionFormat;

        result.Add(new StructuresCaptionOrdersMenuItem(this));
        result.Add(new OrdersMenuModelItem(OrdersMenuGUIModels.OrdersMenuOnOff, IsWorkingGUIModel));
        result.Add(new CancelButtonOrdersMenuItem());
        result.Add(new DemolishStructureOrdersMenuItem(this));

        // The state is null at MaxLevel, so the upgrade button is offered only below the top
        // level.
        if (NextLevelUpgradeProgressState != null)
        {
            StructureTimeBasedUpgradeButtonOrdersMenuItem upgradeLevelButtonMenuItem = new StructureTimeBasedUpgradeButtonOrdersMenuItem(NextLevelUpgradeProgressState);
            result.Add(upgradeLevelButtonMenuItem);
        }

        return result;
    }

    #endregion

    #region OrdersMenuModelPovider

    /// <summary>
    /// Metod, that recreates orders menu model.
    /// </summary>
    private void RecreateOrdersMenus()
    {
        // The previous model is destroyed before it is replaced, so only one main menu model is
        // alive at a time.
        if (MainOrdersMenuModel != null)
        {
            MainOrdersMenuModel.Destroy();
        }

        MainOrdersMenuModel = CreateMainOrdersMenuModel();
        ordersMenuModelProvider.OrdersMenuModel = MainOrdersMenuModel;
    }

    #endregion 

    #region Улучшения уровеня

    /// <summary>
    /// Методо создания состояния прогресса улучшения.
    /// </summary>
    private void RecreateNextLevelUpgradeProgressState()
    {
        // Detaching from the old state stops a stale state from raising Level a second time.
        if (NextLevelUpgradeProgressState != null)
        {
            NextLevelUpgradeProgressState.Completed -= NextLevelUpgrade_Completed;
        }

        // At MaxLevel no state exists; OnUpdate then skips ticking, and the menu drops the upgrade
        // button.
        if (Level >= MaxLevel)
        {
            NextLevelUpgradeProgressState = null;
            return;
        }

        TechnologyName nextLevelUpgradeTechName = GetStructureNextLevelUpgradeTechnologyname(Level);
        float timeToNextLevel = GetStructureNextLevelUpgradeTime(Level);

        NextLevelUpgradeProgressState = new TechnologyConditionTimeBasedProgressState(nextLevelUpgradeTechName, timeToNextLevel);
        NextLevelUpgradeProgressState.Completed += NextLevelUpgrade_Completed;
    }

    /// <summary>
    /// Повышает уровень после того как улучшение закончено.
    /// </summary>
    private void NextLevelUpgrade_Completed(object sender, System.EventArgs args)
    {
        // Level_Changed, subscribed to LevelChanged, handles the follow-up work for the new level.
        Level++;

        SoundInfo upgradeCompleteInfo = new SoundInfo(SoundName.UpgradeCompleted, true);
        upgradeCompleteInfo.IgnoreTimeScale = true;
        GameRoot.Instance.SoundManager.PlaySound(upgradeCompleteInfo);
    }

    /// <summary>
    /// Обработчик события изменения значения уровня.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    private void Level_Changed(object sender, ValueChangedEventArgs<int> args)
    {
        // The state is rebuilt before the menu because the menu's upgrade button wraps the current
        // state.
        RecreateNextLevelUpgradeProgressState();
        RecreateOrdersMenus();
    }

    #endregion

    #endregion

    #region Поведения

    /// <summary>
    /// Возвращает координаты швыряния фруктов.
    /// </summary>
    /// <returns></returns>
    public IVector3 GetThrowingPoint()
    {
        // Each of x and z gets an independent uniform offset in [-radius, radius], while y stays
        // the same. For example, with radius 2, a Random.value of 0.75 gives (1.5 - 1) * 2 = 1.
        return new Vector3Wrapper(throwingPoint.Vector3 + new Vector3((UnityEngine.Random.value * 2.0f - 1.0f) * radius, 0f, (UnityEngine.Random.value * 2.0f - 1.0f) * radius));
    }

    /// <summary>
    /// Возвращает координаты швыряния фруктов ближайшие к данной позиции.
    /// </summary>
    /// <returns></returns>
    public UnityEngine.Vector3 GetClosestThrowingPoint(UnityEngine.Vector3 position)
    {
        Vector3 throwingPosition = throwingPoint.Vector3;

        // The position is flattened to the throwing point's height, so only horizontal distance
        // counts.
        position.y = throwingPosition.y;
        Vector3 toPosition = position - throwingPosition;
        // Points on or outside the circle are pulled to its edge. With the centre at (0,0,0),
        // radius 2 and position (3,5,4), toPosition is (3,0,4) of length 5, which gives
        // (1.2,0,1.6). Points inside the circle come back flattened.
        if (toPosition.sqrMagnitude >= radius * radius)
        {
            return throwingPosition + toPosition.normalized * radius;
        }

        return position;
    }

    /// <summary>
    /// Извлекает фрукт.
    /// </summary>
    /// <param name="fruit"></param>
    public void ExtractFruit(IFruit fruit)
    {
        if (fruit == null)
        {
            throw new ArgumentNullException("fruit");
        }

        // Fruits that are already destroyed are ignored, so they yield no biomass and are not
        // exploded again.
        if (fruit.IsDestroyed)
        {
            return;
        }

        // Fruits that are not bio fruits are destroyed without adding any biomass.
        if (fruit.CollectibleType != CollectibleType.BioFruit)
        {
            fruit.Explode();
            return;
        }

        // Levels beyond the ratio table use its last entry: at Level 3 with 2 ratios, the index is
        // min(3,2) - 1 = 1.
        int currentLevelIndex = Mathf.Min(Level, ExtractionRatioPerLevel.Length) - 1;
        float bioExtractRatio = ExtractionRatioPerLevel[currentLevelIndex];
        // The product is truncated: a fruit value of 7 with a ratio of 1.5 gives 10.5, which adds
        // 10.
        bioMassStorage.Add((int)(fruit.Value * bioExtractRatio));
        fruit.Explode();
    }

    #region Обновление
    public override void OnUpdate(float dTime)
    {
        base.OnUpdate(dTime);

        if (NextLevelUpgradeProgressState != null)
        {
            // Completion of this state raises Completed, which NextLevelUpgrade_Completed handles.
            NextLevelUpgradeProgressState.Update(dTime);
        }
    }
    #endregion

    #region Улучшения уровеня

    private TechnologyName GetStructureNextLevelUpgradeTechnologyname(int currentLevel)
    {
        // Called only while Level < MaxLevel, so the index stays within 0 to Length - 1.
        return LevelUpgradesTechnologyNames[currentLevel - 1];
    }

    private float GetStructureNextLevelUpgradeTime(int currentLevel)
    {
        // Missing times count as instant. With 2 names but 1 time, level 2 checks 1 <= 1 and
        // returns 0.
        if (UpgradeTimeToNextLevel == null || UpgradeTimeToNextLevel.Length <= currentLevel - 1)
        {
            return 0.0f;
        }

        return UpgradeTimeToNextLevel[currentLevel - 1];
    }

    #endregion

    #endregion
}
