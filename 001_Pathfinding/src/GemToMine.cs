using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GemToMine : DelegatedConstructionYard
{
    OrdersMenuModelProvider ordersMenuModelProvider;

    /// <summary>
    /// Gem to mine object inner constructor.
    /// </summary>
    /// <param name="gameObject">Unity 3D game object.</param>
    /// <param name="orientation">Structure orientation.</param>
    /// <param name="prebuildData">Structure prebuild data.</param>
    /// <param name="outerShellHealth">Outer shell health.</param>
    /// <param name="miningSpots">Mining spots.</param>
    /// <param name="maxMinersCount">Maximum miners count.</param>
    /// <param name="miningMimsSeconds">Mining time.</param>
    public GemToMine(GameObject gameObject, StructureOrientation orientation, IStructurePrebuildData prebuildData, float outerShellHealth, SpotData[] miningSpots, int maxMinersCount, float miningMimsSeconds)
        : base(gameObject, orientation, prebuildData)
    {
        OuterShellHealthProgressBinding = new DetailedProgressBinding(outerShellHealth, outerShellHealth);
        OuterShellGUIModel = new GUIModel();
        OuterShellGUIModel.Bindings.Add(OuterShellHealthProgressBinding);

        MaxMinersCount = maxMinersCount;
        MiningMimsSeconds = miningMimsSeconds;
        MiningSpotsData = miningSpots;

        // Progress runs from 0 up to miningMimsSeconds.
        MiningProgress = new DetailedProgressBinding(0, miningMimsSeconds);
        ProgressGUIModel = new GUIModel();
        ProgressGUIModel.Bindings.Add(MiningProgress);

        IsAvailableForConstructionGUIModel = new OnOffControlGUIModel();
        IsAvailableForConstructionGUIModel.IsOn = true;

        CanBeMined = new ValueObject<bool>(this, false);
        // Whenever CanBeMined changes, the menu is rebuilt, since the switch and progress items
        // depend on it.
        CanBeMined.ValueChanged += (sender, e) => { RecreateOrdersMenus(); };

        ordersMenuModelProvider = new OrdersMenuModelProvider(this);
        OrdersMenuModelProvider = ordersMenuModelProvider;

        RecreateOrdersMenus();
        ordersMenuModelProvider.OrdersMenuModel = MainOrdersMenuModel;
        OrdersMenuModelProvider.Reseted += OrdersMenuModelProvider_Reseted;

        // The delegates are assigned only after the menu is built; nothing called before this
        // point uses them.
        HasFreeCellsDelegate = OnHasFreeCells;
        AddWorkSecondsDelegate = OnAddConstructionSeconds;
        IsAvailableForConstructionDelegate = OnIsAvailableForConstruction;
        GetConstructionCellsDelegate = OnGetConstructionCells;
        GetConstructingDirectionAtDelegate = OnGetConstructingDirectionAt;

        List<Cell> spotCells = new List<Cell>();
        List<Quaternion> spotCellsOrientation = new List<Quaternion>();
        foreach (SpotData spot in MiningSpotsData ?? new SpotData[0])
        {
            Cell spotCell;
            // Spots outside the grid and spots that fall on a cell already used are skipped. The
            // orientation list stays aligned with the cell list by index.
            if (GameRoot.Instance.TerrainGrid.GetCellAtPoint(spot.Position.Vector3, out spotCell) && !spotCells.Contains(spotCell))
            {
                spotCells.Add(spotCell);
                spotCellsOrientation.Add(spot.Orientation.Quaternion);
            }
        }

        MiningCells = spotCells.ToArray();
        MiningCellsOrientation = spotCellsOrientation.ToArray();
        MiningCellsGraphs = new CellsGraphs(MiningCells, true);
    }

    /// <summary>
    /// Максимальное количество шахтёров.
    /// </summary>
    private int MaxMinersCount { get; set; }

    /// <summary>
    /// Данные мест добычи.
    /// </summary>
    private SpotData[] MiningSpotsData { get; set; }

    /// <summary>
    /// Место добычи.
    /// </summary>
    private Cell[] MiningCells { get; set; }

    /// <summary>
    /// Ориентации мест добычи.
    /// </summary>
    private Quaternion[] MiningCellsOrientation { get; set; }

    /// <summary>
    /// Сетка ячеек место добычи.
    /// </summary>
    private CellsGraphs MiningCellsGraphs { get; set; }

    /// <summary>
    /// Время добычи в секундах.
    /// </summary>
    private float MiningMimsSeconds { get; set; }

    /// <summary>
    /// Имеющеяся добытая часть.
    /// </summary>
    private float CurrentMiningMimsSeconds { get; set; }

    /// <summary>
    /// Можно ли добывать минерал?
    /// </summary>
    public ValueObject<bool> CanBeMined { get; protected set; }

    /// <summary>
    /// Модель меню
    /// </summary>
    private IOrdersMenuModel MainOrdersMenuModel { get; set; }

    /// <summary>
    /// Добыча бонуса.
    /// </summary>
    public DetailedProgressBinding MiningProgress { get; protected set; }

    /// <summary>
    /// GUI прогресса добычи бонуса.
    /// </summary>
    private GUIModel ProgressGUIModel { get; set; }

    /// <summary>
    /// GUI включения доступности добычи.
    /// </summary>
    private OnOffControlGUIModel IsAvailableForConstructionGUIModel { get; set; }

    /// <summary>
    /// Скорлупа.
    /// </summary>
    public DetailedProgressBinding OuterShellHealthProgressBinding { get; protected set; }

    /// <summary>
    ///  GUI прогресса здоровья малый.
    /// </summary>
    private GUIModel OuterShellGUIModel { get; set; }

    #region Обработчики делегатов

    #region OnHasFreeCells
    /// <summary>
    /// Обрабатывает запрос наличия свободных мест добычи.
    /// </summary>
    /// <returns></returns>
    private bool OnHasFreeCells()
    {
        // A negative MaxMinersCount means there is no miner limit. Otherwise registration stops
        // once the limit is reached.
        if (MaxMinersCount < 0 ? false : MaxMinersCount <= RegisteredCells.Count)
        {
            return false;
        }

        // When spot data is given, the number of unique mining cells sets the cap; otherwise the
        // cells around the placement mask do.
        if (MiningSpotsData != null)
        {
            return RegisteredCells.Count < MiningCells.Length;
        }

        return RegisteredCells.Count < CellsAroundPlacementMask.Length;
    }
    #endregion

    #region OnAddConstructionSeconds
    /// <summary>
    /// Обрабатывает запрос на добавление времени выполнения строительства.
    /// </summary>
    private bool OnAddConstructionSeconds(float seconds)
    {
        // Progress is capped at MiningMimsSeconds. Returns true while mining is unfinished.
        // Example: 8 + 5 seconds with a limit of 10 gives 10 and returns false.
        CurrentMiningMimsSeconds += seconds;
        if (CurrentMiningMimsSeconds > MiningMimsSeconds)
        {
            CurrentMiningMimsSeconds = MiningMimsSeconds;
        }

        MiningProgress.CurrentValue = CurrentMiningMimsSeconds;
        return CurrentMiningMimsSeconds < MiningMimsSeconds;
    }
    #endregion

    #region OnIsAvailableForConstruction
    /// <summary>
    /// Обрабатывает запрос доступности построения.
    /// </summary>
    private bool OnIsAvailableForConstruction()
    {
        return CanBeMined.Value && IsAvailableForConstructionGUIModel.IsOn;
    }
    #endregion

    #region OnGetConstructionCells
    /// <summary>
    /// Обрабатывает запрос на сетку ячеек, относящихся к строительству.
    /// </summary>
    private CellsGraphs OnGetConstructionCells()
    {
        // Without spot data the cells around the placement mask are used, as in OnHasFreeCells.
        return MiningSpotsData != null ? MiningCellsGraphs : CellsAroundPlacementMaskGraph;
    }
    #endregion

    #region OnGetConstructingDirectionAt
    /// <summary>
    /// Обрабатывает направление строительства в данной координате.
    /// </summary>
    /// <param name="position">Задаваемая координата.</param>
    /// <returns></returns>
    private Vector3 OnGetConstructingDirectionAt(Vector3 position)
    {
        Cell placementCell;
        if (GameRoot.Instance.TerrainGrid.GetCellAtPoint(position, out placementCell))
        {
            // Mining cells face the direction of their spot. Any other cell falls back to pointing
            // at the gem.
            int index = MiningCells.GetIndex(placementCell);
            if (index >= 0)
            {
                return MiningCellsOrientation[index] * Vector3.forward;
            }
        }

        return Vector3.Scale(new Vector3(1f, 0f, 1f), Position - position).normalized;
    }
    #endregion

    #endregion

    #region Компоненты моделей и представлений

    #region Обработчики событий

    #region OrdersMenuModelProvider_Reseted
    private void OrdersMenuModelProvider_Reseted(object sender, EventArgs args)
    {
        ordersMenuModelProvider.OrdersMenuModel = MainOrdersMenuModel;
    }
    #endregion

    #endregion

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

        // The availability switch and the progress bar appear only while the gem can be mined.
        if (CanBeMined.Value)
        {
            result.Add(new OrdersMenuModelItem(OrdersMenuGUIModels.OrdersMenuOnOff, IsAvailableForConstructionGUIModel));
        }

        result.Add(new CancelButtonOrdersMenuItem());

        result.Add(new OrdersMenuModelItem(ConstructionMenuGUIModels.ConstructionBackground, new GUIModel()));

        if (CanBeMined.Value)
        {
            result.Add(new OrdersMenuModelItem(ConstructionMenuGUIModels.ConstructionProgress, ProgressGUIModel));
        }

        // The shell health bar is shown only while the shell has health left. The menu is rebuilt
        // only on CanBeMined changes, not on shell damage.
        if (OuterShellHealthProgressBinding.CurrentValue > 0)
        {
            result.Add(new OrdersMenuModelItem(CharacterMenuGUIModels.CharacterHealth, OuterShellGUIModel));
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
        if (MainOrdersMenuModel != null)
        {
            MainOrdersMenuModel.Destroy();
        }

        MainOrdersMenuModel = CreateMainOrdersMenuModel();
        ordersMenuModelProvider.OrdersMenuModel = MainOrdersMenuModel;
    }

    #endregion 

    #endregion
}
