/*
 * Runs a spaceport structure that calls nearby grown animals into its inside area, stores them in
 * a docked transporter, and flies them off to turn them into gems. Each frame OnUpdate ticks the
 * flight and refuel timers, then every call interval scans characters, sorts them by distance,
 * checks a path for each and sends reachable ones walking to the inside area, where a trigger
 * moves them from called to stored. Space is shared state: characters walking in reserve space
 * through CalledCharacters, and stored ones use it through StoredCharacters, both checked against
 * MaxStorage. Takeoff values the stored cargo and destroys it, and landing spawns that many gems
 * and requires a refuel before the next takeoff. Upgrade events rebuild MaxStorage and both orders
 * menus.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Pathfinding;

public class Spaceport : Structure, ISpaceport
{
	// ******************************************************
	// PUBLIC
	public Spaceport( GameObject gameObject, StructureOrientation orientation, IStructurePrebuildData prebuildData, 
	                  GameObject insideArea, Transform gemGenerationPoint, GameObject gemPrefab, 
	                  Transform transporterSocket, ITransporter transporter, int baseTransporterStorage, float baseFlightTime )
        : base( gameObject, orientation, prebuildData )
	{
		this.BaseTransporterStorage = baseTransporterStorage;
		this.BaseFlightTime = baseFlightTime;
		// The base refuel time is read from the second value of the refuel technology;
		// TransporterRefuelState_Action shortens it when the speed-up upgrade is bought.
		this.BaseTransporterRefuelTime = GameRoot.Instance.TechnologyDataManager.GetTechnologyData( TechnologyName.RefuelTransporter ).values[ 1 ];
		this.TransporterRefuelSpeedUpUpgrade = GameRoot.Instance.UpgradesManager.TransporterRefuelSpeedUp;
		this.TransporterRefuelSpeedUpUpgradeData = GameRoot.Instance.TechnologyDataManager.GetTechnologyData( TechnologyName.TransporterRefuelSpeedUp );
		// The spaceport starts docked and refueled, so the takeoff control is shown first and the
		// refuel control is hidden.
		this.IsRefueled = true;

		this.isDocked = new ValueObject<bool>( this, true );
		this.IsDocked.ValueChanged += this.IsDocked_ValueChanged;


		if( transporterSocket == null ) {
			throw new ArgumentNullException( "transporterSocket" );
		}
		
		this.TransporterSocket = transporterSocket;
		
		if( transporter == null ) {
			throw new ArgumentNullException( "transporter" );
		}
		
		this.Transporter = transporter;
		// The transporter takes its origin from the socket before any other setup, so the
		// transporter argument is validated first.
		this.Transporter.GenerateOriginTransform( this.TransporterSocket );
		
		if( insideArea == null ) {
			throw new ArgumentNullException( "insideArea" );
		}
		
		if( gemGenerationPoint == null ) {
			throw new ArgumentNullException( "gemGenerationPoint" );
		}

		if( gemPrefab == null ) {
			throw new ArgumentNullException( "gemPrefab" );
		}
		
		// Storage must exist before the GUI models are built, because UpdateGUIModels reads
		// CurrentStorage and MaxStorage.
		this.InitializeStorageData();
		
		// Characters whose path check fails are kept here and excluded from later scans; it is
		// updated with dTime every frame in OnUpdate.
		this.UnreachableCharactersMemory = new LifetimeListBlackBoxMemoryUnit<ICharacter>( 5f, false );
		// One modifier list is shared by every path check this spaceport starts.
		this.PathToSpaceportCheckModifiers = new List<IPathModifier>();
		this.PathToSpaceportCheckModifiers.Add( new StartEndModifier() );
		this.PathToSpaceportCheckModifiers.Add( new ValidCellsOnlyModifier() );

		this.CallCharactersInterval = 1f;
		// Starting at a random point inside the interval means the first character scan happens
		// somewhere between zero and one interval after construction, not at a fixed moment.
		this.CurrentCallCharactersTime = UnityEngine.Random.value * this.CallCharactersInterval;

		this.InsideArea = insideArea;
		this.GemGenerationPoint = gemGenerationPoint;
		this.GemPrefab = gemPrefab;

		// Every called character gets this same destination, which follows the inside area's
		// transform.
		this.InsideAreaDestination = new Vector3Transform( this.InsideArea.transform );

		TriggerEventsComponent triggerEventsComponent = ObjectUtils.AddOrRetriveComponent<TriggerEventsComponent>( this.InsideArea );
		// Entering characters are detected through TriggerStay on the inside area, so storing
		// happens on any frame a called character is inside, not only when it first enters.
		triggerEventsComponent.TriggerStay += this.InsideArea_TriggerStay;
		
		this.InitializeGUIModels();

		this.ordersMenuModelProvider = new OrdersMenuModelProvider( this );
		this.OrdersMenuModelProvider = this.ordersMenuModelProvider;

		// This is the first build, so there are no old models yet; if the provider holds no model
		// either, both the main and transporter flags in RecreateOrdersMenus are true, which is
		// why the main menu is assigned explicitly next.
		this.RecreateOrdersMenus();
		this.ordersMenuModelProvider.OrdersMenuModel = this.MainOrdersMenuModel;
		this.OrdersMenuModelProvider.Reseted += this.OrdersMenuModelProvider_Reseted;


		// Brings the refuel, takeoff, load and unload controls in line with the starting docked
		// and refueled state.
		this.UpdateGUIModels();
	}


	public ITransporter Transporter { get; protected set; }

	private Transform TransporterSocket { get; set; }

	private GameObject InsideArea { get; set; } 

	private Transform GemGenerationPoint { get; set; } 

	private GameObject GemPrefab { get; set; } 


	private OrdersMenuModelProvider ordersMenuModelProvider { get; set; }

	private IOrdersMenuModel MainOrdersMenuModel { get; set; }

	private IOrdersMenuModel TransporterUpgradesOrdersMenuModel { get; set; }


	private IVector3 InsideAreaDestination { get; set; }

	private OnOffControlGUIModel CallChickens { get; set; }
	
	private OnOffControlGUIModel CallJelozaurs { get; set; }
	
	private OnOffControlGUIModel CallRabbits { get; set; }
	
	private OnOffControlGUIModel CallSheeps { get; set; }

	private ConditionalTimeBasedProgressState TransporterRefuelState { get; set; }
	
	private TimeBasedProgressState TransporterTakeoffController { get; set; }
	
	private OnOffProgressState TransporterLoadState { get; set; }

	private SimpleActionButtonGUIModel TransporterUnload { get; set; }




	/// <summary>
	/// Transporter capacity in space units: the base storage plus the value of the highest capacity
	/// upgrade bought.
	/// </summary>
	public ValueObject<int> MaxStorage { get; set; }

    /// <summary>
    /// Sum of CharacterModel.Space over StoredCharacters, kept by
    /// StoredCharacters_CollectionChanged.
    /// </summary>
    private ValueObject<int> CurrentStorage { get; set; }

    /// <summary>
    /// Sum of CharacterModel.Space over CalledCharacters, kept by
    /// CalledCharacters_CollectionChanged, so space is held for animals still walking in.
    /// </summary>
    private ValueObject<int> ReservedStorage { get; set; }

    /// <summary>
    /// Characters currently sent to the inside area; each holds space in ReservedStorage until it
    /// is stored, released or destroyed.
    /// </summary>
    private ConsciousCollection<ICharacter> CalledCharacters { get; set; }

	/// <summary>
	/// Characters that reached the inside area while called; they are disabled and count toward
	/// CurrentStorage until unloaded or flown away.
	/// </summary>
	public ConsciousCollection<ICharacter> StoredCharacters { get; set; }


	private float BaseFlightTime { get; set; }
	
	private List<IPathModifier> PathToSpaceportCheckModifiers { get; set; }
	
	private LifetimeListBlackBoxMemoryUnit<ICharacter> UnreachableCharactersMemory { get; set; }

	private float CallCharactersInterval { get; set; }

	private float CurrentCallCharactersTime { get; set; }



	private void IsDocked_ValueChanged( object sender, ValueChangedEventArgs<bool> args )
	{
		this.UpdateGUIModels();
	}
	
	private readonly ValueObject<bool> isDocked;

	public IValueObject<bool> IsDocked { get { return this.isDocked; } }


	/// <summary>
	/// True between a load click and takeoff or unload; while false the load progress is
	/// float.MinValue, which blocks CanLoadTransporter.
	/// </summary>
	private bool IsLoading { get; set; }

	/// <summary>
	/// Cleared when a flight ends and set again when refueling completes; while docked and false,
	/// the refuel control replaces the takeoff control.
	/// </summary>
	private bool IsRefueled { get; set; }

	/// <summary>
	/// Seconds left in space for the current flight, counted down in UpdateTransporterData.
	/// </summary>
	private float timeInSpace;

	/// <summary>
	/// Gem count computed at takeoff from the cargo, spent when the flight ends.
	/// </summary>
	private int lastFlightCargoValue;

    private GameEvent TransporterEvent { get; set; }


	private int BaseTransporterStorage { get; set; }

	private float BaseTransporterRefuelTime { get; set; }
	
	private UpgradeTimeBasedProgressState TransporterRefuelSpeedUpUpgrade { get; set; }
	
	private TechnologyData TransporterRefuelSpeedUpUpgradeData { get; set; }




    /// <summary>
    /// Upgrade events are subscribed on placement and removed in OnClearPlacementData, so
    /// subscriptions stay paired across placements.
    /// </summary>
    protected override void OnSetPlacementData( Cell cell )
    {
        base.OnSetPlacementData( cell );

        this.RegisterEvents();

        // The transporter event is created once and kept across re-placement;
        // TransporterFlightStarted reuses it for later flights.
        if( this.TransporterEvent == null )
        {
            this.TransporterEvent = new GameEvent( GameEventType.Transporter, this.Transporter.LandingDuration );
            this.TransporterEvent.AlwaysVisible = true;
            GameRoot.Instance.GameEventsManager.Add( this.TransporterEvent );
        }
    }

    protected override void OnClearPlacementData()
    {
        base.OnClearPlacementData();

        this.DeregisterEvents();
    }

    public void InitializeGUIModels()
    {
		this.TransporterUnload = new SimpleActionButtonGUIModel( this.UnloadTransporter_Clicked );
		this.TransporterUnload.EnabledBinding.Enabled = false;

		this.TransporterLoadState = new OnOffProgressState();
		this.TransporterLoadState.Action += this.TransporterLoadState_Clicked;

		// The refuel state is a technology-conditioned timer whose Action handler sets its
		// duration and whose Completed handler marks the transporter refueled.
		this.TransporterRefuelState = new TechnologyConditionTimeBasedProgressState( TechnologyName.RefuelTransporter, this.BaseTransporterRefuelTime );
		this.TransporterRefuelState.Action += this.TransporterRefuelState_Action;
		this.TransporterRefuelState.Completed += this.TransporterRefueled;

		this.CallChickens = new OnOffControlGUIModel();
		// All four call toggles share one handler that releases called characters whose type is
		// switched off.
		this.CallChickens.OnOffBinding.IsOnChanged += this.CallCharacter_IsOnChanged;
		this.CallChickens.IsOn = true;

		this.CallJelozaurs = new OnOffControlGUIModel();
		this.CallJelozaurs.OnOffBinding.IsOnChanged += this.CallCharacter_IsOnChanged;
		this.CallJelozaurs.IsOn = true;
		
		this.CallRabbits = new OnOffControlGUIModel();
		this.CallRabbits.OnOffBinding.IsOnChanged += this.CallCharacter_IsOnChanged;
		this.CallRabbits.IsOn = true;

		this.CallSheeps = new OnOffControlGUIModel();
		this.CallSheeps.OnOffBinding.IsOnChanged += this.CallCharacter_IsOnChanged;
		this.CallSheeps.IsOn = true;
		
		// The takeoff timer covers takeoff, time in space and landing; its Completed event ends
		// the flight, and Started is subscribed only after this initial Start call.
		this.TransporterTakeoffController = new TimeBasedProgressState( this.Transporter.LandingDuration );
		this.TransporterTakeoffController.Completed += this.TransporterFlightEnded;
		this.TransporterTakeoffController.Start();
		this.TransporterTakeoffController.Started += this.TransporterFlightStarted;
	}

	private void TransporterRefuelState_Action( object sender, EventArgs args )
	{
		// With the speed-up, time is the base times one minus the upgrade value; for example a
		// base of 30 and a value of 0.2 give 24.
		if( this.TransporterRefuelSpeedUpUpgrade.IsUpgraded == true )
		{
			this.TransporterRefuelState.Time = this.BaseTransporterRefuelTime * ( 1f - this.TransporterRefuelSpeedUpUpgradeData.values[ 0 ] );
		}
		else
		{
			this.TransporterRefuelState.Time = this.BaseTransporterRefuelTime;
		}
	}

    public void InitializeStorageData()
    {
		// UpdateMaxStorage runs before ValueChanged is subscribed, because the handler calls
		// UpdateGUIModels, whose GUI models do not exist yet during construction.
		this.MaxStorage = new ValueObject<int>( this, false );
		this.UpdateMaxStorage();
		this.MaxStorage.ValueChanged += this.MaxStorage_ValueChanged;


		this.CurrentStorage = new ValueObject<int>( this, false );
		this.CurrentStorage.ValueChanged += this.CurrentStorage_ValueChanged;


		this.ReservedStorage = new ValueObject<int>( this, false );
		this.ReservedStorage.ValueChanged += this.ReservedStorage_ValueChanged;


		this.CalledCharacters = new ConsciousCollection<ICharacter>();
		this.CalledCharacters.CollectionChanged += this.CalledCharacters_CollectionChanged;
		
		this.StoredCharacters = new ConsciousCollection<ICharacter>();
		this.StoredCharacters.CollectionChanged += this.StoredCharacters_CollectionChanged;
    }

    private void RegisterEvents()
    {
        UpgradesManager upgradesManager = GameRoot.Instance.UpgradesManager;

        upgradesManager.TransporterCapacityL2.IsUpgradedChanged += this.Upgrade_IsUpgradedChanged;
        upgradesManager.TransporterCapacityL3.IsUpgradedChanged += this.Upgrade_IsUpgradedChanged;
        upgradesManager.TransporterCapacityL4.IsUpgradedChanged += this.Upgrade_IsUpgradedChanged;
        
        upgradesManager.TransporterSpeedL2.IsUpgradedChanged += this.Upgrade_IsUpgradedChanged;
        upgradesManager.TransporterSpeedL3.IsUpgradedChanged += this.Upgrade_IsUpgradedChanged;
    }

    private void DeregisterEvents()
    {
        UpgradesManager upgradesManager = GameRoot.Instance.UpgradesManager;
        
        upgradesManager.TransporterCapacityL2.IsUpgradedChanged -= this.Upgrade_IsUpgradedChanged;
        upgradesManager.TransporterCapacityL3.IsUpgradedChanged -= this.Upgrade_IsUpgradedChanged;
        upgradesManager.TransporterCapacityL4.IsUpgradedChanged -= this.Upgrade_IsUpgradedChanged;
        
        upgradesManager.TransporterSpeedL2.IsUpgradedChanged -= this.Upgrade_IsUpgradedChanged;
        upgradesManager.TransporterSpeedL3.IsUpgradedChanged -= this.Upgrade_IsUpgradedChanged;
    }

    /// <summary>
    /// One handler serves both capacity and speed upgrades: capacity changes MaxStorage, and either
    /// kind changes which upgrade buttons the menus show. Speed upgrades are read again at the next
    /// takeoff.
    /// </summary>
    private void Upgrade_IsUpgradedChanged( object sender, ValueChangedEventArgs<bool> args )
    {
        this.UpdateMaxStorage();
        this.RecreateOrdersMenus();
    }

    /// <summary>
    /// Only the highest capacity level bought counts; levels are not added together. With a base of
    /// 10 and an L3 value of 6, MaxStorage becomes 16 whether or not L2 is also bought.
    /// </summary>
    private void UpdateMaxStorage()
    {
        UpgradesManager upgradesManager = GameRoot.Instance.UpgradesManager;
        TechnologyDataManager technologyDataManager = GameRoot.Instance.TechnologyDataManager;

        int value = 0;

        if( upgradesManager.TransporterCapacityL4.IsUpgraded == true )
        {
            value += (int)technologyDataManager.GetTechnologyData( TechnologyName.TransporterCapacityL4 ).values[ 0 ];
        }
        else if( upgradesManager.TransporterCapacityL3.IsUpgraded == true )
        {
            value += (int)technologyDataManager.GetTechnologyData( TechnologyName.TransporterCapacityL3 ).values[ 0 ];
        }
        else if( upgradesManager.TransporterCapacityL2.IsUpgraded == true )
        {
            value += (int)technologyDataManager.GetTechnologyData( TechnologyName.TransporterCapacityL2 ).values[ 0 ];
        }

        // Assigning the value raises MaxStorage_ValueChanged only after construction subscribes
        // it.
        this.MaxStorage.Value = this.BaseTransporterStorage + value;
    }

    private IOrdersMenuModel CreateMainOrdersMenuModel()
	{
		UpgradesManager upgradesManager = GameRoot.Instance.UpgradesManager;

		OrdersMenuModel ordersMenuModel = new OrdersMenuModel();

		string constructionStructuresCaptionFormat = GameRoot.Instance.Config.OrdersMenuStructuresCaptionFormat;

		ordersMenuModel.Add( new StructuresCaptionOrdersMenuItem( this ) );
		ordersMenuModel.Add( new CancelButtonOrdersMenuItem() );
		ordersMenuModel.Add( new DemolishStructureOrdersMenuItem( this ) );

		ordersMenuModel.Add( new SimpleButtonOrdersMenuItem( SpaceportMenuGUIModelNames.TransporterUpgradesMenuOpen, this.OpenTransporterUpgradesMenu ) );

		ordersMenuModel.Add( new OrdersMenuModelItem( SpaceportMenuGUIModelNames.ChickenLoadOnOff, this.CallChickens ) );
		ordersMenuModel.Add( new OrdersMenuModelItem( SpaceportMenuGUIModelNames.JelozaurLoadOnOff, this.CallJelozaurs ) );
		ordersMenuModel.Add( new OrdersMenuModelItem( SpaceportMenuGUIModelNames.RabbitLoadOnOff, this.CallRabbits ) );
		ordersMenuModel.Add( new OrdersMenuModelItem( SpaceportMenuGUIModelNames.SheepLoadOnOff, this.CallSheeps ) );

		// The takeoff and refuel items take GUI models from the state objects created in
		// InitializeGUIModels, so menus must be rebuilt after those states exist.
		ordersMenuModel.Add( new OrdersMenuModelItem( SpaceportMenuGUIModelNames.TransporterTakeoff, this.TransporterTakeoffController.GetGUIModel() ) );
		ordersMenuModel.Add( new AutoPayButtonOrdersMenuItem( SpaceportMenuGUIModelNames.TransporterRefuel, TechnologyName.RefuelTransporter, this.TransporterRefuelState.GetGUIModel() ) );

		ordersMenuModel.Add( new OrdersMenuModelItem( SpaceportMenuGUIModelNames.TransporterLoad, this.TransporterLoadState.GetGUIModel() ) );
		ordersMenuModel.Add( new OrdersMenuModelItem( SpaceportMenuGUIModelNames.TransporterUnload, this.TransporterUnload ) );

		return ordersMenuModel;
	}

	/// <summary>
	/// Both menus are rebuilt each time; the provider is pointed at the new copy of whichever menu
	/// it was showing before the old models are destroyed. If it showed neither, it is left alone.
	/// </summary>
	private void RecreateOrdersMenus()
	{
		IOrdersMenuModel temp = this.ordersMenuModelProvider.OrdersMenuModel;
		IOrdersMenuModel notUsedOrdersMenuModel = this.CreateMainOrdersMenuModel();
		IOrdersMenuModel usedOrdersMenuModel = this.CreateTransporterUpgradesOrdersMenuModel();
		// These comparisons must be taken before the properties are overwritten below, since they
		// identify which old menu is on screen.
		bool main = temp == this.MainOrdersMenuModel;
		bool transporter = temp == this.TransporterUpgradesOrdersMenuModel;

		if( this.MainOrdersMenuModel != null )
		{
			this.MainOrdersMenuModel.Destroy();
		}

		this.MainOrdersMenuModel = notUsedOrdersMenuModel;

		if( this.TransporterUpgradesOrdersMenuModel != null )
		{
			this.TransporterUpgradesOrdersMenuModel.Destroy();
		}

		this.TransporterUpgradesOrdersMenuModel = usedOrdersMenuModel;

		if( main )
		{
			this.ordersMenuModelProvider.OrdersMenuModel = notUsedOrdersMenuModel;
		}

		if( transporter )
		{
			this.ordersMenuModelProvider.OrdersMenuModel = usedOrdersMenuModel;
		}
	}

	/// <summary>
	/// Each upgrade chain shows only its next unbought level: with capacity L2 bought and L3 not,
	/// only the L3 button appears; with all bought, none appears. The refuel speed-up button is
	/// always added.
	/// </summary>
	private IOrdersMenuModel CreateTransporterUpgradesOrdersMenuModel()
	{
		UpgradesManager upgradesManager = GameRoot.Instance.UpgradesManager;
		
		OrdersMenuModel ordersMenuModel = new OrdersMenuModel();
		
		string constructionStructuresCaptionFormat = GameRoot.Instance.Config.OrdersMenuStructuresCaptionFormat;

		ordersMenuModel.Add( new CaptionOrdersMenuItem( string.Format( constructionStructuresCaptionFormat, this.Name ) ) );
		ordersMenuModel.Add( new DemolishStructureOrdersMenuItem( this ) );

		ordersMenuModel.Add( new SimpleButtonOrdersMenuItem( OrdersMenuGUIModels.OrdersMenuBack, this.ExitTransporterUpgradesMenu ) );

        if( upgradesManager.TransporterCapacityL2.IsUpgraded == false )
        {
            ordersMenuModel.Add( new UpgradeButtonOrdersMenuItem( SpaceportMenuGUIModelNames.TransporterCapacityL2, TechnologyName.TransporterCapacityL2 ) );
        }
        
        // Each chain's level buttons appear only after the level below is bought.
        if( upgradesManager.TransporterCapacityL2.IsUpgraded == true & upgradesManager.TransporterCapacityL3.IsUpgraded == false )
        {
            ordersMenuModel.Add( new UpgradeButtonOrdersMenuItem( SpaceportMenuGUIModelNames.TransporterCapacityL3, TechnologyName.TransporterCapacityL3 ) );
        }

        if( upgradesManager.TransporterCapacityL3.IsUpgraded == true & upgradesManager.TransporterCapacityL4.IsUpgraded == false )
        {
            ordersMenuModel.Add( new UpgradeButtonOrdersMenuItem( SpaceportMenuGUIModelNames.TransporterCapacityL4, TechnologyName.TransporterCapacityL4 ) );
        }


        if( upgradesManager.TransporterSpeedL2.IsUpgraded == false )
        {
            ordersMenuModel.Add( new UpgradeButtonOrdersMenuItem( SpaceportMenuGUIModelNames.TransporterSpeedL2, TechnologyName.TransporterSpeedL2 ) );
        }
        
        if( upgradesManager.TransporterSpeedL2.IsUpgraded == true & upgradesManager.TransporterSpeedL3.IsUpgraded == false )
        {
            ordersMenuModel.Add( new UpgradeButtonOrdersMenuItem( SpaceportMenuGUIModelNames.TransporterSpeedL3, TechnologyName.TransporterSpeedL3 ) );
        }

		ordersMenuModel.Add( new UpgradeButtonOrdersMenuItem( SpaceportMenuGUIModelNames.TransporterRefuelSpeedUp, TechnologyName.TransporterRefuelSpeedUp ) );
		
		return ordersMenuModel;
	}

	private void OpenTransporterUpgradesMenu()
	{
		this.ordersMenuModelProvider.OrdersMenuModel = null;
		this.ordersMenuModelProvider.OrdersMenuModel = this.TransporterUpgradesOrdersMenuModel;
	}

	private void ExitTransporterUpgradesMenu()
	{
		this.ordersMenuModelProvider.OrdersMenuModel = this.MainOrdersMenuModel;
	}

	/// <summary>
	/// A reset of the provider always returns to the main menu, even if the upgrades menu was open.
	/// </summary>
	private void OrdersMenuModelProvider_Reseted( object sender, EventArgs args )
	{
		this.ordersMenuModelProvider.OrdersMenuModel = this.MainOrdersMenuModel;
	}

    /// <summary>
    /// Stored characters are released into the world if the transporter is docked and destroyed if
    /// it is away, then called characters are released and the transporter leaves.
    /// </summary>
    protected override void OnDestroy()
    {
		base.OnDestroy();

		if( this.IsDocked.Value == true )
		{
			this.ReleaseAllStoredCharacters();
		}
		else
		{
			this.DestroyAllStoredCharacters();
		}

		this.ReleaseAllCalledCharacters();
		this.Transporter.Leave();
		this.TransporterEvent.Destroy();
    }

	public override void OnUpdate( float dTime )
	{
		base.OnUpdate( dTime );

		// The unreachable memory is advanced every frame, even on frames where no character scan
		// runs.
		this.UnreachableCharactersMemory.Update( dTime );

		this.UpdateTransporterData( dTime );
		this.UpdateLoading( dTime );
	}

	/// <summary>
	/// Strict comparison: with MaxStorage 10, CurrentStorage 6 and ReservedStorage 4 there is no
	/// free space and loading stops.
	/// </summary>
	private bool IsNonReservedSpaceAvailableInTransporter()
	{
		return this.MaxStorage.Value > this.CurrentStorage.Value + this.ReservedStorage.Value;
	}

    /// <summary>
    /// This checks the transporter's own IsDocked, not the spaceport's IsDocked value. Progress is
    /// float.MinValue unless IsLoading was true at the last GUI refresh, so that test also requires
    /// loading to be active.
    /// </summary>
    private bool CanLoadTransporter()
    {
        return this.Transporter.IsDocked && this.IsNonReservedSpaceAvailableInTransporter() && this.TransporterLoadState.IsOn && this.TransporterLoadState.Progress >= 0f;
    }


	/// <summary>
	/// Only Added and Removed are handled; any other change type throws, so ReservedStorage always
	/// equals the space of the called characters.
	/// </summary>
	private void CalledCharacters_CollectionChanged( object sender, CollectionChangedEventArgs<ICharacter> args )
	{
		switch( args.CollectionChangeType )
		{
		case CollectionChangeType.Added:
			this.ReservedStorage.Value += args.Item.CharacterModel.Space;
			break;		
		case CollectionChangeType.Removed:
			this.ReservedStorage.Value -= args.Item.CharacterModel.Space;
			break;		
		default:
			throw new NotImplementedException();
		}
	}

	/// <summary>
	/// Every added or removed stored character also broadcasts a cargo-changed message for
	/// listeners outside the spaceport.
	/// </summary>
	private void StoredCharacters_CollectionChanged( object sender, CollectionChangedEventArgs<ICharacter> args )
	{
		switch( args.CollectionChangeType )
		{
		case CollectionChangeType.Added:
			this.CurrentStorage.Value += args.Item.CharacterModel.Space;
			break;		
		case CollectionChangeType.Removed:
			this.CurrentStorage.Value -= args.Item.CharacterModel.Space;
			break;		
		default:
			throw new NotImplementedException();
		}

		SpaceportStoredCargoChangedMessage spaceportStoredCargoChangedMessage = new SpaceportStoredCargoChangedMessage( this ); 
		Messenger.Broadcast<SpaceportStoredCargoChangedMessage>( MessangerMessage.SpaceportStoredCargoChanged, spaceportStoredCargoChangedMessage );
	}

	private void MaxStorage_ValueChanged( object sender, ValueChangedEventArgs<int> args )
	{
		this.UpdateGUIModels();
	}

	private void CurrentStorage_ValueChanged( object sender, ValueChangedEventArgs<int> args )
	{
		this.UpdateGUIModels();
	}

	private void ReservedStorage_ValueChanged( object sender, ValueChangedEventArgs<int> args )
	{
		// Nothing!
	}





	private void UpdateGUIModels()
	{
		// The refuel control shows only while docked and not refueled, and the takeoff control
		// shows in every other case, so takeoff cannot be started until the refuel completes.
		bool visible = this.IsRefueled == false && this.isDocked.Value == true;

		this.TransporterRefuelState.Visible		= visible;
		this.TransporterTakeoffController.Visible = visible == false;

		// Progress is the filled fraction while loading, for example 3 of 12 gives 0.25; otherwise
		// float.MinValue marks loading as off for CanLoadTransporter and
		// TransporterLoadState_Clicked.
		this.TransporterLoadState.Progress = this.IsLoading ? (float)this.CurrentStorage.Value/(float)this.MaxStorage.Value : float.MinValue;
		
		this.TransporterLoadState.Enabled = this.IsDocked.Value;

		this.TransporterUnload.EnabledBinding.Enabled = this.IsLoading & this.IsDocked.Value;
	}


	/// <summary>
	/// The total flight time is at least the takeoff plus landing duration, is cut by the highest
	/// speed upgrade bought, and the time in space is what remains after takeoff and landing. With
	/// a base of 60, takeoff and landing of 5 each and a 0.25 upgrade: 60 times 0.75 is 45, minus
	/// 10 gives 35. If the cut drops below 10, the result is clamped to 0.
	/// </summary>
	private float CalculateTimeInSpace()
	{
		float time = Mathf.Max( this.BaseFlightTime, this.Transporter.LandingDuration + this.Transporter.TakeoffDuration );
		
		UpgradesManager upgradesManager = GameRoot.Instance.UpgradesManager;
		TechnologyDataManager technologyDataManager = GameRoot.Instance.TechnologyDataManager;
		
		if( upgradesManager.TransporterSpeedL3.IsUpgraded == true )
		{
			time *= 1f - technologyDataManager.GetTechnologyData( TechnologyName.TransporterSpeedL3 ).values[ 0 ];
		}
		else if( upgradesManager.TransporterSpeedL2.IsUpgraded == true )
		{
			time *= 1f - technologyDataManager.GetTechnologyData( TechnologyName.TransporterSpeedL2 ).values[ 0 ];
		}
		
		float timeInSpace = (float)Math.Max( 0f, time - ( this.Transporter.LandingDuration + this.Transporter.TakeoffDuration ) );
		
		return timeInSpace;
	}

	/// <summary>
	/// The takeoff timer raises TransporterFlightEnded when its full time runs out, while the
	/// countdown here tells the transporter to land once its time in space is used up.
	/// </summary>
	private void UpdateTransporterData( float dTime )
	{
		this.TransporterTakeoffController.Update( dTime );
		this.TransporterRefuelState.Update( dTime );

		if( this.Transporter.IsInSpace == true )
		{
			this.timeInSpace -= dTime;
			
			if( this.timeInSpace <= 0f )
			{
				this.Transporter.Land();
			}
		}
	}

	private void UpdateLoading( float dTime )
	{
        // The scan runs at most once per CallCharactersInterval, and the timer resets even when
        // loading is not possible.
        this.CurrentCallCharactersTime += dTime;

        if( this.CurrentCallCharactersTime < this.CallCharactersInterval )
        {
            return;
        }

        this.CurrentCallCharactersTime = 0f;

        if( this.CanLoadTransporter() == false )
        {
        	return;
        }

        ICharactersManager charactersManager = GameRoot.Instance.ObjectsManager.CharactersManager;
        IList<ICharacter> eligibleCharacters = new List<ICharacter>();

        // The four blocks below gather every fully grown, idle-enough character of each
        // switched-on type that still fits in unreserved space.
        if( this.CallChickens.IsOn == true )
        {
			List<ICharacter> chickens = GameRoot.Instance.ObjectsManager.CharactersManager.GetCharacters( delegate( ICharacter x ) { return x.CharacterType == CharacterType.Chicken; } ); 

			foreach( ICharacter character in chickens )
			{
				if( this.CanCallCharacter( character ) == false )
				{
					continue;
				}
				
				eligibleCharacters.Add( character );
			}
        }

        if( this.CallJelozaurs.IsOn == true )
        {
			List<ICharacter> jelozaurs = GameRoot.Instance.ObjectsManager.CharactersManager.GetCharacters( delegate( ICharacter x ) { return x.CharacterType == CharacterType.Jelozaur; } ); 

			foreach( ICharacter character in jelozaurs )
			{
				if( this.CanCallCharacter( character ) == false )
				{
					continue;
				}

				eligibleCharacters.Add( character );
			}
        }

		if( this.CallRabbits.IsOn == true )
		{
			List<ICharacter> rabbits = GameRoot.Instance.ObjectsManager.CharactersManager.GetCharacters( delegate( ICharacter x ) { return x.CharacterType == CharacterType.Rabbit; } ); 
			
			foreach( ICharacter character in rabbits )
			{
				if( this.CanCallCharacter( character ) == false )
				{
					continue;
				}

				eligibleCharacters.Add( character );
			}
		}

		if( this.CallSheeps.IsOn == true )
		{
			List<ICharacter> sheeps = GameRoot.Instance.ObjectsManager.CharactersManager.GetCharacters( delegate( ICharacter x ) { return x.CharacterType == CharacterType.Sheep; } ); 
			
			foreach( ICharacter character in sheeps )
			{
				if( this.CanCallCharacter( character ) == false )
				{
					continue;
				}

				eligibleCharacters.Add( character );
			}
		}

		// Characters whose last path check failed are dropped until the memory forgets them.
		eligibleCharacters = eligibleCharacters.Except( this.UnreachableCharactersMemory.ToList() ).ToList();
		Vector3 insideAreasPosition = this.InsideArea.transform.position;

		List<KeyValuePair<ICharacter, float>> calculatedDistances = new List<KeyValuePair<ICharacter, float>>( eligibleCharacters.Count );

		for( int i=0; i<eligibleCharacters.Count; i++ )
		{
			ICharacter eligibleCharacter = eligibleCharacters[ i ];
			// Squared distance is enough for ordering, since only the comparison matters.
			float length = ( insideAreasPosition - eligibleCharacter.Position ).sqrMagnitude;
			calculatedDistances.Add( new KeyValuePair<ICharacter, float>( eligibleCharacter, length ) );
		}

		calculatedDistances.Sort( delegate( KeyValuePair<ICharacter, float> x, KeyValuePair<ICharacter, float> y ) 
		{ 
			return Comparer<float>.Default.Compare( x.Value, y.Value ); 
		} );

		// Path checks are started nearest first, so when space is short the closer characters tend
		// to be called before farther ones.
		for( int i=0; i<calculatedDistances.Count; i++ )
		{
			ICharacter character = calculatedDistances[ i ].Key;

			// Call if can
			this.CheckPathAndCallIfPossibleAndReachable( character );
		}
    }

	private void TransporterRefueled( object sender, EventArgs args )
	{
		this.IsRefueled = true;
		this.UpdateGUIModels();
	}

	/// <summary>
	/// Order matters here: called characters are released before undocking, and the cargo is valued
	/// before stored characters are destroyed, otherwise the gem count would be zero.
	/// </summary>
	private void TransporterFlightStarted( object sender, EventArgs args )
	{
		this.IsLoading = false;
		this.IsRefueled = true;
		this.timeInSpace = this.CalculateTimeInSpace();
		
		float time = this.timeInSpace + this.Transporter.LandingDuration + this.Transporter.TakeoffDuration;
		// The takeoff timer is given the whole trip, takeoff plus space plus landing, which is
		// also when the transporter event fires; in the example above that is 45.
		this.TransporterTakeoffController.Time = time;
		this.Transporter.Takeoff();
		
		this.ReleaseAllCalledCharacters();
		this.isDocked.SetByPassReadOnly( false );

        this.TransporterEvent.TimeToActivation = time;

        // An event that already fired is reset and added to the events manager again for this
        // flight.
        if( this.TransporterEvent.IsActivated == true )
        {
            this.TransporterEvent.IsActivated = false;
            GameRoot.Instance.GameEventsManager.Add( this.TransporterEvent );
        }

		this.lastFlightCargoValue = this.CalculateCargoValue();
		this.DestroyAllStoredCharacters();

		this.UpdateGUIModels();
	}

	private void TransporterFlightEnded( object sender, EventArgs args )
	{
		Vector3 gemGenerationPos = this.GemGenerationPoint.position;
		Quaternion gemGenerationRot = this.GemGenerationPoint.rotation;

		// Each gem is queued with a growing delay of half a unit per gem, so four gems get 0, 0.5,
		// 1 and 1.5.
		for( int i=0; i<this.lastFlightCargoValue; i++ )
		{
			InstantiateTask task = new InstantiateTask( this.GemPrefab, gemGenerationPos, gemGenerationRot, i*0.5f );
			GameRoot.Instance.TaskManager.Add( task );
		}

		// Landing leaves the transporter unfueled, so the refuel control appears once docked.
		this.IsRefueled = false;
		this.isDocked.SetByPassReadOnly( true );
		
		this.UpdateGUIModels();
	}

	/// <summary>
	/// Sums the first technology value of each stored animal type's create technology, skips other
	/// types, and applies the economic upgrade. For example two rabbits at 3 and a sheep at 4 give
	/// 10; with an economic value of 0.2 the result is 12.
	/// </summary>
	private int CalculateCargoValue()
	{
		TechnologyDataManager technologyDataManager = GameRoot.Instance.TechnologyDataManager;
		
		bool technologyEconomicUpgradeActivated = GameRoot.Instance.UpgradesManager.TechnologyEconomic.IsUpgraded;
		float modifier = technologyEconomicUpgradeActivated ? 1f + technologyDataManager.GetTechnologyData( TechnologyName.TechnologyEconomic ).values[ 0 ] : 1f;
		
		IGemsStorageManager gemsStorageManager = GameRoot.Instance.ResourcesManager.GemsStorageManager;

		float calculatedValue = 0f;

		foreach( ICharacter character in this.StoredCharacters )
		{
			TechnologyName technologyName = TechnologyName.undefined;

			switch( character.CharacterType )
			{
			case CharacterType.Rabbit:
				technologyName = TechnologyName.RabbitCreate;
				break;

			case CharacterType.Chicken:
				technologyName = TechnologyName.ChickenCreate;
				break;

			case CharacterType.Jelozaur:
				technologyName = TechnologyName.JelozaurCreate;
				break;

			case CharacterType.Sheep:
				technologyName = TechnologyName.SheepCreate;
				break;
			}

			if( technologyName == TechnologyName.undefined )
			{
				continue;
			}
			
			TechnologyData technologyData = technologyDataManager.GetTechnologyData( technologyName );
			
			calculatedValue += technologyData.values[ 0 ];
		}

		return Mathf.RoundToInt( calculatedValue * modifier );
	}


	/// <summary>
	/// A character qualifies if it is alive, enabled, fully grown, of a switched-on type, fits in
	/// the space left after current and reserved use, and is idle, interruptible or eating fruit.
	/// With MaxStorage 10, CurrentStorage 6, ReservedStorage 2 and a space of 2, it still fits
	/// because the test is greater than or equal.
	/// </summary>
	private bool CanCallCharacter( ICharacter character )
	{
		if( character.IsDestroyed == true || character.Enabled == false || character.CharacterModel.IsFullyGrown == false )
		{
			return false;
		}

		if( this.CanCallCharacterOfThisType( character.CharacterType ) == false )
		{
			return false;
		}

		if( this.MaxStorage.Value >= character.CharacterModel.Space + this.ReservedStorage.Value + this.CurrentStorage.Value )
		{
			IBehavior behavior = character.AgentAI.Behavior;

			if( behavior == null || behavior.Interruptable == true || behavior is FruitEatBehavior )
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Returns true only for the four animal types whose call toggle is on; every other type
	/// returns false.
	/// </summary>
	private bool CanCallCharacterOfThisType( CharacterType characterType )
	{
		switch( characterType )
		{
		case CharacterType.Chicken:
			if( this.CallChickens.IsOn == true )
			{
				return true;
			}
			break;

		case CharacterType.Jelozaur:
			if( this.CallJelozaurs.IsOn == true )
			{
				return true;
			}
			break;

		case CharacterType.Rabbit:
			if( this.CallRabbits.IsOn == true )
			{
				return true;
			}
			break;

		case CharacterType.Sheep:
			if( this.CallSheeps.IsOn == true )
			{
				return true;
			}
			break;

		default:
			return false;
		}
		
		return false;
	}

	/// <summary>
	/// A fresh path finder is made per character and tied to it through AssociatedObject, so the
	/// result handler can tell which character it is about.
	/// </summary>
	private void CheckPathAndCallIfPossibleAndReachable( ICharacter character )
	{
		PathFinder pathfinder = new PathFinder();
		pathfinder.Start( character.Position, this.InsideArea.transform.position, character.CharacterModel.PathfindingTags, this.PathToSpaceportCheckModifiers );
		pathfinder.AssociatedObject = character;
		pathfinder.PathCalculated += this.PathToSpaceportCalculated;
	}

	private void PathToSpaceportCalculated( object sender, PathFinderEventArgs args )
	{
		// The handler unsubscribes itself, so each path finder reports only once.
		args.PathFinder.PathCalculated -= this.PathToSpaceportCalculated;

		ICharacter character = args.PathFinder.AssociatedObject as ICharacter;

		// An error or an inexact destination marks the character unreachable; AddUnique keeps it
		// from being listed twice.
		if( args.Error == true || args.PathFinder.IsExactDestinationReachable == false )
		{
			this.UnreachableCharactersMemory.AddUnique( character );
			return;
		}

		// Eligibility is checked again because space, toggles or the character's state may have
		// changed since the scan.
		if( this.CanCallCharacter( character ) == true )
		{
			this.CallCharacter( character );
		}
	}

	/// <summary>
	/// The character walks to the inside area. Its destruction or the end of its walk releases the
	/// reservation, and adding it to CalledCharacters reserves its space.
	/// </summary>
	private void CallCharacter( ICharacter character )
	{
		character.AgentAI.Behavior = new GoToBehavior( character.AgentAI, this.InsideAreaDestination, false, true );
		character.Destroyed += this.CharacterDestroyed;
		character.AgentAI.Behavior.BehaviorEnded += this.CallBehaviorEnded;
		this.CalledCharacters.Add( character );
	}

	private void CharacterDestroyed( object sender, EventArgs args )
	{
		this.ReleaseCalledCharacter( sender as ICharacter );
	}

	private void InsideArea_TriggerStay( object sender, TriggerStayEventArgs args )
	{
		ICharacterComponent characterComponent = ObjectUtils.FindComponentUp<ICharacterComponent>( args.Other.transform );
		
		if( characterComponent == null )
		{
			return;
		}
			
		ICharacter character = characterComponent.Character;
		
		// Only characters this spaceport called are stored. Releasing first and then adding moves
		// their space from ReservedStorage to CurrentStorage.
		if( this.CalledCharacters.Contains( character ) == true )
		{
			this.ReleaseCalledCharacter( character );
			character.Enabled = false;
			character.AgentAI.Behavior = null;
			this.StoredCharacters.Add( character );
		}

		this.UpdateGUIModels();
	}

	/// <summary>
	/// Detaches both handlers and removes the reservation. BehaviorEnded can only be detached while
	/// a behavior is still set.
	/// </summary>
	private void ReleaseCalledCharacter( ICharacter character )
	{
		character.Destroyed -= this.CharacterDestroyed;
		
		if( character.AgentAI.Behavior != null )
		{
			character.AgentAI.Behavior.BehaviorEnded -= this.CallBehaviorEnded;
		}
		
		this.CalledCharacters.Remove( character );
	}

	private void CallBehaviorEnded( object sender, EventArgs args )
	{
		this.ReleaseCalledCharacter( ( sender as IBehavior ).AgentAI.Character );
	}

	/// <summary>
	/// Iterates backwards because each release removes the character from CalledCharacters.
	/// Handlers are detached before the behavior is cleared.
	/// </summary>
	private void ReleaseAllCalledCharacters()
	{
		for( int i=this.CalledCharacters.Count-1; i>=0; i-- )
		{
			ICharacter character = this.CalledCharacters[ i ];
			this.ReleaseCalledCharacter( character );
			character.AgentAI.Behavior = null;
		}
	}

	/// <summary>
	/// Stored characters are re-enabled with no behavior, and the collection is cleared after the
	/// loop so indexing stays valid.
	/// </summary>
	private void ReleaseAllStoredCharacters()
	{
		for( int i=0; i<this.StoredCharacters.Count; i++ )
		{
			this.StoredCharacters[ i ].Enabled = true;
			this.StoredCharacters[ i ].AgentAI.Behavior = null;
		}
		
		this.StoredCharacters.Clear();
	}

	private void DestroyAllStoredCharacters()
	{
		for( int i=0; i<this.StoredCharacters.Count; i++ )
		{
			this.StoredCharacters[ i ].Destroy();
		}
		
		this.StoredCharacters.Clear();
	}
	
	/// <summary>
	/// When any call toggle changes, called characters whose type is now off are released and
	/// stopped; iteration runs backwards because releases remove items.
	/// </summary>
	private void CallCharacter_IsOnChanged( object sender, ValueChangedEventArgs<bool> args )
	{
		for( int i=this.CalledCharacters.Count-1; i>=0; i-- )
		{
			ICharacter character = this.CalledCharacters[ i ];
			
			if( this.CanCallCharacterOfThisType( character.CharacterType ) == false )
			{
				this.ReleaseCalledCharacter( character );
				character.AgentAI.Behavior = null;
			}
		}
	}

    /// <summary>
    /// The first click turns loading on and forces the toggle on. A later click that leaves the
    /// toggle off while loading releases the characters still walking in. The Progress test reads
    /// the value from the last GUI refresh.
    /// </summary>
    private void TransporterLoadState_Clicked( object sender, EventArgs args )
    {
        if( this.IsLoading == false )
        {
            this.IsLoading = true;
            this.TransporterLoadState.IsOn = true;
        }

        if( this.TransporterLoadState.IsOn == false && this.TransporterLoadState.Progress >= 0f )
        {
            this.ReleaseAllCalledCharacters();
        }

        this.UpdateGUIModels();
    }

	/// <summary>
	/// Stored characters go back into the world and called ones stop, so both CurrentStorage and
	/// ReservedStorage drop to their empty sums.
	/// </summary>
	private void UnloadAndStopLoading()
	{
		this.IsLoading = false;
		this.ReleaseAllStoredCharacters();
		this.ReleaseAllCalledCharacters();
	}

	/// <summary>
	/// The unload button is enabled only while loading and docked; an unload request while undocked
	/// throws.
	/// </summary>
	private void UnloadTransporter_Clicked()
	{
		if( this.IsDocked.Value == false )
		{
			throw new GameException( "Cannot unload when Transporter is not docked!" );
		}
		
		this.UnloadAndStopLoading();
		this.UpdateGUIModels();
	}
}
