/*
 * Tracks a building under construction on the grid. Worker time added through AddWorkSeconds
 * builds up in a progress binding, which is shown in the orders menu and on an instantiated ghost.
 * Once progress reaches 1, OnUpdate replaces this yard with the finished structure at the recorded
 * cell, orientation, rotation and scale. Builders first register one of the construction spot
 * cells, up to the smaller of the spot count and MaxBuildersCount, and then engage it while
 * actually working; registrations and engagements live in separate collections. Placement has to
 * happen before any cell query, because OnSetPlacementData is where the spot cells and their
 * graphs are built.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Construction engine
public class ConstructionYard : Structure, IWorkTarget, IConstructionYard
{
    private OrdersMenuModelProvider ordersMenuModelProvider;
    private float currentConstructionMimsSeconds = 0.0f;
    /// <summary>
    /// Pairs of character and cell currently being worked on; a cell appears at most once because
    /// EngageCell rejects a cell that is already engaged.
    /// </summary>
    private List<KeyValuePair<ICharacter, Cell>> engagedCells = new List<KeyValuePair<ICharacter, Cell>>();
    #region Properties

    public IStructurePrebuildData ConstructedStructurePrebuildData { get; protected set; }
    public float ConstructionMimsSeconds { set; get; }
    public GameObject ConstructionGhostPrefab { get; protected set; }
    public GameObject ConstructionGhost { get; protected set; }
    public ConstructionGhostComponent ConstructionGhostComponent { get; set; }
    public int MaxBuildersCount { get; set; }

    private bool Demolishable { set; get; }
    private SpotData[] ConstructionSpotsData { get; set; }
    private Cell[] ConstructionSpotsCells { get; set; }
    private CellsGraphs ConstructionCellsGraphs { get; set; }

    private IOrdersMenuModel MainOrdersMenuModel { get; set; }

    private bool isDataInitialized { set; get; }
    private Cell NewStructureCell { set; get; }
    private Quaternion NewStructureRotation { set; get; }
    private Vector3 NewStructureScale { set; get; }
    private StructureOrientation NewStructureOrientation { set; get; }

    private HashSet<Cell> RegisteredCells { set; get; }
    /// <summary>
    /// Holds the same keys as RegisteredCells; RegisterCell and ReleaseCell update both together.
    /// </summary>
    private Dictionary<Cell, ICharacter> RegisteringCharacters { set; get; }

    #endregion

    #region GUI Models
    private DetailedProgressBinding ConstructionProgress { set; get; }
    private GUIModel ProgressGUIModel { set; get; }

    #endregion

    #region IWorkTarget

    /// <summary>
    /// Backed by the on/off model that the orders menu shows, so toggling it in the menu changes
    /// this value.
    /// </summary>
    public bool IsAvailableForConstruction
    {
        get { return IsAvailableForConstructionGUIModel.IsOn; }
        set { IsAvailableForConstructionGUIModel.IsOn = value; }
    }

    private OnOffControlGUIModel IsAvailableForConstructionGUIModel { set; get; }

    /// <summary>
    /// True once the progress binding reaches 1; AddWorkSeconds reads it to report whether more
    /// work is wanted, and OnUpdate reads it to trigger the replacement.
    /// </summary>
    private bool IsStructureCompleted
    {
        get
        {
            return ConstructionProgress.Progress >= 1.0f;
        }
    }

    #endregion

    #region Lifecycle
    public ConstructionYard(GameObject gameObject, StructureOrientation orientation, IStructurePrebuildData prebuildData, IStructurePrebuildData constructedStructurePrebuildData,
        SpotData[] constructionSpots, int maxBuildersCount, float constructionMimsSeconds, GameObject constructionGhostPrefab, bool demolishable) : 
        base( gameObject, orientation, prebuildData)
    {
        this.ConstructedStructurePrebuildData = constructedStructurePrebuildData;
        this.ConstructionMimsSeconds = constructionMimsSeconds;
        this.ConstructionGhostPrefab = constructionGhostPrefab;
        this.ConstructionSpotsData = constructionSpots;
        this.MaxBuildersCount = maxBuildersCount;
        this.Demolishable = demolishable;

        RegisteredCells = new HashSet<Cell>();
        RegisteringCharacters = new Dictionary<Cell, ICharacter>();

        // Progress runs from 0 toward constructionMimsSeconds, and its current value is set only
        // in AddWorkSeconds.
        ConstructionProgress = new DetailedProgressBinding(0, constructionMimsSeconds);

        ProgressGUIModel = new GUIModel();
        ProgressGUIModel.Bindings.Add(ConstructionProgress);

        IsAvailableForConstructionGUIModel = new OnOffControlGUIModel();
        IsAvailableForConstructionGUIModel.IsOn = true;

        // The provider must exist before RecreateOrdersMenus runs, since that method writes the
        // new main model into it.
        this.ordersMenuModelProvider = new OrdersMenuModelProvider(this);
        this.OrdersMenuModelProvider = this.ordersMenuModelProvider;
        RecreateOrdersMenus();
        this.ordersMenuModelProvider.OrdersMenuModel = this.MainOrdersMenuModel;
        // Whenever the provider resets, the main menu model is put back.
        this.OrdersMenuModelProvider.Reseted += OrdersMenuModelProvider_Reseted;
    }

    protected override void OnSetPlacementData(Cell cell)
    {
        base.OnSetPlacementData(cell);
        // Placement is recorded before the ghost and spots are built, so the finished structure
        // later reuses this exact cell, orientation, rotation and scale.
        GetherDataForNewStructure();
        InitializeConstruction();
    }

    /// <summary>
    /// Returns false when the yard is destroyed or when the added time brings progress to 1, and
    /// true while more work is still needed, so a worker can stop when it gets false.
    /// </summary>
    public bool AddWorkSeconds(float seconds)
    {
        if (IsDestroyed)
        {
            return false;
        }

        currentConstructionMimsSeconds += seconds;
        ConstructionProgress.CurrentValue = currentConstructionMimsSeconds;

        return !IsStructureCompleted;
    }

    public override void OnUpdate(float dTime)
    {
        if (this.ConstructionGhostComponent)
        {
            this.ConstructionGhostComponent.Progress.Value = ConstructionProgress.Progress;
        }

        if (IsStructureCompleted == false)
        {
            return;
        }

        GridSystem gridSystem = GameRoot.Instance.GridSystem;

        // The yard is removed first so that its cells are free for the finished structure placed
        // at the recorded cell.
        gridSystem.RemoveStructure(this);
        IStructure newStructure = gridSystem.PlaceStructure(this.ConstructedStructurePrebuildData, NewStructureCell, NewStructureOrientation);
        newStructure.GameObject.transform.rotation = NewStructureRotation;
        newStructure.GameObject.transform.localScale = NewStructureScale;
        // Unparenting takes the ghost out of this yard's transform hierarchy before Destroy, and
        // OnDestroy then skips it because the ghost's progress value is already at least 1.
        this.ConstructionGhost.transform.parent = null;

        this.Destroy();        
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if(this.ConstructionGhostComponent != null)
        {
            // A progress value below 1 means the yard ended before completion, so the unfinished
            // ghost is removed as well.
            if(this.ConstructionGhostComponent.Progress.Value < 1)
            {
                ObjectUtils.Destroy(ConstructionGhost);
            }
        }
    }
    #endregion

    #region Initialization
    private void InitializeConstruction()
    {
        ConstructionGhost = GameObject.Instantiate(ConstructionGhostPrefab, Position, Rotation) as GameObject;
        ConstructionGhost.transform.parent = this.GameObject.transform;
        this.ConstructionGhostComponent = ObjectUtils.SafeGetComponent<ConstructionGhostComponent>(ConstructionGhost);

        // With explicit spot data, each spot position is mapped to its terrain cell in the same
        // index order as ConstructionSpotsData, which GetConstructingDirectionAt depends on;
        // without it, the cells around the placement mask are used.
        if (ConstructionSpotsData != null)
        {
            TerrainGrid terrainGrid = GameRoot.Instance.TerrainGrid;
            ConstructionSpotsCells = ConstructionSpotsData.Convert(x => { return terrainGrid.GetCellAtPointUnsafe(x.Position.Vector3); });
        }
        else
        {
            ConstructionSpotsCells = this.CellsAroundPlacementMask;
        }

        ConstructionCellsGraphs = new CellsGraphs(ConstructionSpotsCells, true);
    }

    private void GetherDataForNewStructure()
    {
        NewStructureCell = Cell;
        NewStructureRotation = Transform.rotation;
        NewStructureScale = Transform.localScale;
        NewStructureOrientation = StructureOrientation;
    }
    #endregion

    #region Cell Registration
    public bool HasFreeCells()
    {
        return GetFreeCellsCount() > 0;
    }

    /// <returns>Amount of cells that can be registered</returns>
    private int GetFreeCellsCount()
    {
        // Example: 6 spot cells, MaxBuildersCount 4 and 3 registrations give min(6, 4) - 3 = 1
        // free cell.
        return Mathf.Min( ConstructionSpotsCells.Length, MaxBuildersCount) - this.RegisteredCells.Count;
    }

    public bool IsCellRegistered(Cell cell)
    {
        // Asking about a cell that is not a construction spot is an error rather than a false
        // result.
        if(!ConstructionSpotsCells.Contains(cell))
        {
            throw new GameException("There is no such a cell in ConstructionSpotsCells!");
        }

        return this.RegisteredCells.Contains(cell);
    }

    public void RegisterCell(Cell cell, ICharacter character)
    {
        // Only non-spot and already registered cells are rejected here, and the free count is not
        // tested, so callers check HasFreeCells first.
        if (IsCellRegistered(cell))
        {
            throw new GameException("Cell already registered!");
        }

        this.RegisteredCells.Add(cell);
        this.RegisteringCharacters.Add(cell, character);
    }

    public void ReleaseCell(Cell cell)
    {   
        if (!ConstructionSpotsCells.Contains(cell))
        {
            throw new GameException("There is no such a cell in ConstructionSpotsCells!");
        }
        
        // Releasing a spot cell that is not registered does nothing; its engagement entry is left
        // to DisengageCell.
        this.RegisteredCells.Remove(cell);
        this.RegisteringCharacters.Remove(cell);
    }

    public ICharacter GetRegisteringCharacter(Cell cell)
    {
        ICharacter outValue;
        if(this.RegisteringCharacters.TryGetValue(cell, out outValue))
        {
            return outValue;
        }
        else
        {
            return null;
        }
    }

    public ICharacter[] GetRegisteringCharacters(bool excludeEngaged)
    {
        // The array is sized for every registrant and, when excluding engaged ones, trimmed to
        // the entries that pass the filter.
        ICharacter[] characterArray = new ICharacter[RegisteringCharacters.Count];
        if (excludeEngaged)
        {
            int i = 0;
            foreach (KeyValuePair<Cell, ICharacter> pair in RegisteringCharacters)
            {
                // An engagement matches only when both character and cell are equal, so a
                // registrant engaged on a cell other than the one it registered is still returned.
                var cellCharacterPair = new KeyValuePair<ICharacter, Cell>(pair.Value, pair.Key);
                if (!engagedCells.Contains(cellCharacterPair))
                {
                    characterArray[i] = pair.Value;
                    ++i;
                }
            }

            Array.Resize(ref characterArray, i);
        }
        else
        {
            this.RegisteringCharacters.Values.CopyTo(characterArray, 0);
        }
        return characterArray;
    }

    public bool IsCellEngaged(Cell cell)
    {
        // Matched on the cell alone, whichever character engaged it.
        return (engagedCells.FindIndex(x => x.Value == cell) >= 0);
    }

    public void EngageCell(ICharacter character, Cell cell)
    {
        if (IsCellEngaged(cell))
        {
            throw new GameException("Cell already engaged");
        }
        engagedCells.Add(new KeyValuePair<ICharacter, Cell>(character, cell));
    }

    public void DisengageCell(Cell cell)
    {
        // Removes every pairing for the cell; a cell that is not engaged is simply ignored.
        engagedCells.RemoveAll(x => x.Value == cell);
    }

    public bool IsFullyEngaged()
    {
        // True when no registration slots remain and the number of engaged cells equals the number
        // of registered cells.
        return !HasFreeCells() && engagedCells.Count == RegisteredCells.Count;
    }
    #endregion

    #region Cell Access

    public Vector3 GetConstructingDirectionAt(Vector3 position)
    {
        Cell cell;
        // Spot data supplies a facing for each spot; the index found in ConstructionSpotsCells
        // lines up with ConstructionSpotsData because the cells were converted from that array.
        if ((ConstructionSpotsData != null) && GameRoot.Instance.TerrainGrid.GetCellAtPoint(position, out cell))
        {
            int index = ConstructionSpotsCells.GetIndex(cell);
            if (index >= 0)
            {
                return ConstructionSpotsData[index].Orientation.Quaternion * Vector3.forward;
            }
        }

        // The fallback faces horizontally toward the yard: with the yard at (5,0,5) and the
        // position at (2,3,1), the flattened difference (3,0,4) normalizes to (0.6,0,0.8).
        return Vector3.Scale(new Vector3(1, 0, 1), Position - position).normalized;
    }

    public CellsGraphs GetConstructionCells()
    {
        return ConstructionCellsGraphs;
    }

    #endregion

    #region OrdersMenu
    private void OrdersMenuModelProvider_Reseted(object sender, EventArgs args)
    {
        this.ordersMenuModelProvider.OrdersMenuModel = MainOrdersMenuModel;
    }

    private IOrdersMenuModel CreateMainOrdersMenuModel()
    {
        var mainModel = new OrdersMenuModel();

        mainModel.Add(new StructuresCaptionOrdersMenuItem(this));
        mainModel.Add(new OrdersMenuModelItem(OrdersMenuGUIModels.OrdersMenuOnOff, this.IsAvailableForConstructionGUIModel));
        mainModel.Add(new CancelButtonOrdersMenuItem());

        if (this.Demolishable)
        {
            mainModel.Add(new DemolishStructureOrdersMenuItem(this));
        }

        mainModel.Add(new OrdersMenuModelItem(ConstructionMenuGUIModels.ConstructionBackground, new GUIModel()));
        mainModel.Add(new OrdersMenuModelItem(ConstructionMenuGUIModels.ConstructionProgress, this.ProgressGUIModel));

        return mainModel;
    }

    /// <summary>
    /// Any previous main menu is destroyed before a new one is built, so only one is alive and it
    /// is the one shown.
    /// </summary>
    private void RecreateOrdersMenus()
    {
        if (MainOrdersMenuModel != null)
        {
            MainOrdersMenuModel.Destroy();
        }
        this.MainOrdersMenuModel = CreateMainOrdersMenuModel();

        ordersMenuModelProvider.OrdersMenuModel = MainOrdersMenuModel;
    }
    #endregion
}
