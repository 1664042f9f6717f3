using System;

using UnityEngine;

/// <summary>
/// Represents the entry point for the Game. Creates appropriate object managers which
/// allow further object creation.
/// </summary>
public class GameRoot
{
    /// <summary>
    /// User control state which should not be changed directly. 
    /// Use UserControlState property instead.
    /// </summary>
    private IUserControlState userControlState;

    /// <summary>
    /// Represents Time.timeScale value before game pausing.
    /// It is used when unpausing game.
    /// </summary>
    float preservedTimeScale = 1;

    /// <summary>
    /// Constructor.
    /// Creates all singleton objects. Should be called only once per game.
    /// </summary>
    protected GameRoot()
	{
        // The instance is published before anything else so that managers built below, and
        // listeners fired during construction, can reach GameRoot.Instance without triggering a
        // second construction.
        instance = this;

        // Messenger clean up should be done first since it may contain information for a currently loaded level.
        Messenger.Cleanup();

        // Resume the game. Time.timeScale could theoretically remain paused from before.
        ResumeGame();

        // Initialize all the objects after making instance avaialble.
        InitializeObjects();
        // Listeners are registered only after the managers exist, so a creation message arriving
        // later finds the properties it fills already in place.
        RegisterMessages();

        // Set last, so it is true only once every manager is built and every listener registered.
        IsInitialized = true;
    }

    /// <summary>
    /// Only one root is kept; Reinitialize clears it so the next Instance access builds a fresh
    /// one.
    /// </summary>
    private static GameRoot instance = null;

    /// <summary>
    /// Indicates if game is fully initialized.
    /// </summary>
    public bool IsInitialized { get; protected set; }

    /// <summary>
    /// Gets instance of the game root. In case no instance exists, it will be created.
    /// </summary>
    public static GameRoot Instance
    {
        get
        {
            // Lazy creation: the constructor itself assigns instance, so the object created here
            // is what gets returned.
            if ( instance == null )
            {
                new GameRoot();
            }
            return instance;
        }
    }

    /// <summary>
    /// Removes currently existing instance so a new one could be created.
    /// </summary>
    public static void Reinitialize()
    {
        // Clearing the messenger as well drops listeners bound to the old root, so the next root
        // does not receive messages twice.
        instance = null;
        Messenger.Cleanup();
    }

    /// <summary>
    /// Gets config.
    /// </summary>
    public Config Config { get; protected set; }

    /// <summary>
    /// Gets controls manager.
    /// </summary>
    public IControlsManager ControlsManager { get; protected set; }

    /// <summary>
    /// Gets camera manager.
    /// </summary>
    public ICameraManager CameraManager { get; protected set; }

    /// <summary>
    /// Gets QualitySettings manager.
    /// </summary>
    public QualitySettingsManager QualitySettingsManager { get; protected set; }

    /// <summary>
    /// Gets structures collection.
    /// </summary>
    public StructuresCollection StructuresCollection { get; protected set; }

    /// <summary>
    /// Gets terrain grid.
    /// </summary>
    public TerrainGrid TerrainGrid { get; protected set; }

    /// <summary>
    /// Gets placement grid.
    /// </summary>
    public PlacementGrid PlacementGrid { get; protected set; }

    /// <summary>
    /// Gets movement grid.
    /// </summary>
    public MovementGrid MovementGrid { get; protected set; }

    /// <summary>
    /// Gets grid system.
    /// </summary>
    public GridSystem GridSystem { get; protected set; }

    /// <summary>
    /// Gets resources manager.
    /// </summary>
    public ResourcesManager ResourcesManager { get; protected set; }

    /// <summary>
    /// Gets notification center.
    /// </summary>
    public INotificationCenter NotificationCenter { get; protected set; }

    /// <summary>
    /// Gets smell manager.
    /// </summary>
    public ISmellManager SmellManager { get; protected set; }

    /// <summary>
    /// Gets objects manager.
    /// </summary>
    public IObjectManager ObjectsManager { get; protected set; }

    /// <summary>
    /// Gets task manager.
    /// </summary>
    public ITaskManager TaskManager { get; protected set; }

    /// <summary>
    /// Gets behavior manager.
    /// </summary>
    public IBehaviorManager BehaviorManager { get; protected set; }

    /// <summary>
    /// Gets GUI's models raising manager.
    /// </summary>
    public GUIModelsManager GUIModelsManager { get; protected set; }

    /// <summary>
    /// Gets cursors manager.
    /// </summary>
    public ICursorsManager CursorsManager { get; protected set; }

    /// <summary>
    /// Gets structure selector.
    /// </summary>
    public StructureSelector StructureSelector { get; protected set; }

    /// <summary>
    /// Gets upgrades manager.
    /// </summary>
    public UpgradesManager UpgradesManager { get; protected set; }

    /// <summary>
    /// Gets technology prerequisites manager.
    /// </summary>
    public TechnologyPrerequisitesManager TechnologyPrerequisitesManager { get; protected set; }

    /// <summary>
    /// Gets terrain cursor observer.
    /// </summary>
    public TerrainCursorObserver TerrainCursorObserver { get; protected set; }

    /// <summary>
    /// Gets environment manager.
    /// </summary>
    public IEnvironmentManager EnvironmentManager { get; protected set; }

    /// <summary>
    /// Gets sound manager.
    /// </summary>
    public ISoundManager SoundManager { get; protected set; }

    /// <summary>
    /// Gets game events manager.
    /// </summary>
    public IGameEventsManager GameEventsManager { get; protected set; }

    /// <summary>
    /// Gets the technology name translator.
    /// </summary>
    public TechnologyNameTranslator TechnologyNameTranslator { get; protected set; }

    /// <summary>
    /// Gets the technology data manager.
    /// </summary>
    public TechnologyDataManager TechnologyDataManager { get; protected set; }

    /// <summary>
    /// Gets the level data serializers manager.
    /// </summary>
    public LevelDataSerializersManager LevelDataSerializersManager { get; protected set; }

    /// <summary>
    /// Gets the dialog box manager.
    /// </summary>
    public IDialogBoxManager DialogBoxManager { get; protected set; }

    /// <summary>
    /// Gets the info window manager.
    /// </summary>
    public IInfoWindowManager InfoWindowManager { get; protected set; }

    /// <summary>
    /// Gets the objectives window manager.
    /// </summary>
    public IObjectivesWindowManager ObjectivesWindowManager { get; protected set; }

    /// <summary>
    /// Gets the island info window manager.
    /// </summary>
    public IIslandInfoWindowManager IslandWindowManager { get; protected set; }

    /// <summary>
    /// Gets the input manager.
    /// </summary>
    public IInputManager InputManager { get; protected set; }

    /// <summary>
    /// Gets the text manager.
    /// </summary>
    public ITextManager TextManager { get; protected set; }

    /// <summary>
    /// Gets the levels statuses manager.
    /// </summary>
    public ILevelsStatusesManager LevelsStatusesManager { get; protected set; }

    /// <summary>
    /// Gets the victory conditions manager.
    /// </summary>
    public IVictoryConditionsManager VictoryConditionsManager { get; protected set; }

    /// <summary>
    /// Gets the island info manager.
    /// </summary>
    public IIslandInfoManager IslandInfoManager { get; protected set; }

    /// <summary>
    /// Gets the characters relations manager.
    /// </summary>
    public ICharactersRelationsManager CharactersRelationsManager { get; protected set; }

    /// <summary>
    /// Gets the characters drop object manager.
    /// </summary>
    public ICharactersDropObjectManager CharactersDropObjectManager { get; protected set; }

    /// <summary>
    /// Gets the difficulty level manager.
    /// </summary>
    public DifficultyLevelManager DifficultyLevelManager { get; protected set; }

    /// <summary>
    /// Initializes objects.
    /// To minimize possible error occurences - it is recommended not to use objects time dependent functions there.
    /// </summary>
    void InitializeObjects()
    {
        // Config comes first because ControlsManager and later input code read key bindings from
        // it through GameRoot.Instance.
        Config = new Config();
        ControlsManager = new ControlsManager();
        // Camera.main is read once here; a camera that appears later is not picked up
        // automatically.
        CameraManager = new CameraManager(Camera.main);

        GUIModelsManager = new GUIModelsManager();

        QualitySettingsManager = new QualitySettingsManager();

        StructuresCollection = new StructuresCollection();
        ResourcesManager = new ResourcesManager();
        ObjectsManager = new ObjectsManager();
        TaskManager = new TaskManager();
        // The semaphore must exist before InputManager.Update runs, because IsOnGUI reads it every
        // frame.
        IsOnGUISemaphore = new Semaphore();
        BehaviorManager = new BehaviorManager();
        SmellManager = new SmellManager();
        UpgradesManager = new UpgradesManager();
        TechnologyPrerequisitesManager = new TechnologyPrerequisitesManager();
        EnvironmentManager = new EnvironmentManager();
        SoundManager = new SoundManager();
        GameEventsManager = new GameEventsManager();
        TechnologyNameTranslator = new TechnologyNameTranslator();
        TechnologyDataManager = new TechnologyDataManager();
        LevelDataSerializersManager = new LevelDataSerializersManager();
        TextManager = new TextManager();
        InputManager = new InputManager();
        LevelsStatusesManager = new LevelsStatusesManager();
        VictoryConditionsManager = new VictoryConditionsManager();
        IslandInfoManager = new IslandInfoManager();
        CharactersRelationsManager = new CharactersReleationsManager();
        DifficultyLevelManager = new DifficultyLevelManager();

        // Stored options are applied after every manager exists, since applying them may reach
        // into those managers.
        var options = OptionsData.LoadOptionsDataFromPlayerPrefs();
        options.Apply();

        // Assigning null makes the setter fall back to a DefaultUserControlState, so a control
        // state is always active after start-up.
        UserControlState = null;
    }

    /// <summary>
    /// Registers messages.
    /// </summary>
    void RegisterMessages()
    {
        // Grids, cursors, selectors and window managers are created by scene objects, so they
        // arrive through these messages rather than being built in InitializeObjects.
        Messenger.AddListener<CreationMessage<TerrainGrid>>( MessangerMessage.GridCreated, ObjectCreated );
        Messenger.AddListener<CreationMessage<PlacementGrid>>( MessangerMessage.PlacementGridCreated, ObjectCreated );
        Messenger.AddListener<CreationMessage<MovementGrid>>( MessangerMessage.MovementGridCreated, ObjectCreated );
        Messenger.AddListener<CreationMessage<TerrainCursorObserver>>( MessangerMessage.TerrainCursorObserverCreated, ObjectCreated );
        Messenger.AddListener<CreationMessage<ICursorsManager>>( MessangerMessage.CursorsManagerCreated, ObjectCreated );
        Messenger.AddListener<CreationMessage<StructureSelector>>( MessangerMessage.StructureSelectorCreated, ObjectCreated);
        Messenger.AddListener<CreationMessage<INotificationCenter>>( MessangerMessage.NotificationCenterCreated, ObjectCreated );
        Messenger.AddListener<CreationMessage<IDialogBoxManager>>( MessangerMessage.DialogBoxManagerCreated, ObjectCreated );
        Messenger.AddListener<CreationMessage<IInfoWindowManager>>( MessangerMessage.InfoWindowManagerCreated, ObjectCreated );
        Messenger.AddListener<CreationMessage<IObjectivesWindowManager>>( MessangerMessage.ObjectivesWindowManagerCreated, ObjectCreated );
        Messenger.AddListener<CreationMessage<IIslandInfoWindowManager>>( MessangerMessage.IslandInfoWindowManagerCreated, ObjectCreated );
        Messenger.AddListener<CreationMessage<ICharactersDropObjectManager>>( MessangerMessage.CharactersDropObjectManagerCreated, ObjectCreated );
    }

    /// <summary>
    /// Gets a value indictating if object is available under current cursor position.
    /// </summary>
    public bool IsPointAvailable
    {
        get
        {
            // Throws a null reference until the terrain cursor observer's creation message has
            // been received.
            return TerrainCursorObserver.IsPointTargeted;
        }
    }

    /// <summary>
    /// Gets the point under cursor.
    /// </summary>
    public Vector3 CurrentPoint
    {
        get
        {
            return TerrainCursorObserver.Point;
        }
    }

    /// <summary>
    /// Gets a value indictating if cell is available under current cursor position.
    /// </summary>
    public bool IsCellAvailable
    {
        get
        {
            return TerrainCursorObserver.IsCellTargeted;
        }
    }

    /// <summary>
    /// Gets cell which is under cursor.
    /// Note that the cell may be not availabe (IsCellAvailable check).
    /// </summary>
    public Cell CurrentCell
    {
        get
        {
            return TerrainCursorObserver.Cell;
        }
    }

    /// <summary>
    /// Gets a value indicating if the game is paused.
    /// </summary>
    public bool IsGamePaused
    {
        get;
        protected set;
    }

    /// <summary>
    /// Pauses game. It remembers current Time.timeScale for further resume.
    /// </summary>
    public void PauseGame()
    {
        // The pre-pause scale is kept so a slowed or sped-up game resumes at that same speed
        // rather than at 1.
        if ( !IsGamePaused )
        {
            preservedTimeScale = Time.timeScale;
        }
        Time.timeScale = 0;

        // SoundManager can still be null if this is called while the constructor is running, hence
        // the check below.
        IsGamePaused = true;

        if ( SoundManager != null )
        {
            SoundManager.IsPaused = true;
        }
    }

    /// <summary>
    /// Resumes the game. It resumes game by setting Time.timeScale to value which was before calling PauseGame,
    /// which is indicated by preservedTimeScale field.
    /// </summary>
    public void ResumeGame()
    {
        // On the first call from the constructor preservedTimeScale is still 1, so a timeScale
        // left at 0 by an earlier session is reset.
        Time.timeScale = preservedTimeScale;
        IsGamePaused = false;
        
        if ( SoundManager != null )
        {
            SoundManager.IsPaused = false;
        }
    }

    /// <summary>
    /// Toggles game's state - from paused to unpaused and vice-versa.
    /// </summary>
    public void PauseGameToggle()
    {
        if ( IsGamePaused )
        {
            ResumeGame();
        }
        else
        {
            PauseGame();
        }
    }

    /// <summary>
    /// Restarts level.
    /// </summary>
    public void RestartLevel()
    {
        LevelLoader.RestartLevel();
    }

    /// <summary>
    /// Gets a value indicating if pointer is currently over any GUI element.
    /// </summary>
    public bool IsOnGUI
    {
        get
        {
            return !IsOnGUISemaphore.IsFree;
        }
    }

    /// <summary>
    /// Semaphore which allows determining if pointer is currently over any GUI element.
    /// </summary>
    public Semaphore IsOnGUISemaphore
    {
        get;
        protected set;
    }

    /// <summary>
    /// Gets the user control state.
    /// </summary>
    public IUserControlState UserControlState
    {
        get
        {
            return userControlState;
        }
        set
        {
            // The previous state is exited before the new one is entered, so two states are never
            // active together.
            if ( userControlState != null )
            {
                userControlState.Exit();
            }

            userControlState = value;

            if ( value != null )
            {
                value.Enter();
            }
            else
            {
                // Recursing through the setter installs the default state and calls Enter on it;
                // the outgoing state was already exited above, and the null stored just before
                // stops it being exited twice.
                UserControlState = new DefaultUserControlState();
            }
        }
    }

    /// <summary>
    /// Object has been created.
    /// </summary>
    /// <param name="message">Message which contains information about newly created object.</param>
    public void ObjectCreated( CreationMessage message )
    {
        switch ( message.GetMessageType() )
        {
            case MessangerMessage.GridCreated:
                // A terrain grid leads to placement and movement grids and a grid system built
                // from it, each announced in turn so that other listeners can bind to them.
                TerrainGrid = (TerrainGrid)message.GetObject();
                PlacementGrid = new PlacementGrid( TerrainGrid );
                // This broadcast also reaches this class's own PlacementGridCreated listener,
                // which stores the same object again.
                Messenger.Broadcast( MessangerMessage.PlacementGridCreated, new CreationMessage<PlacementGrid>( MessangerMessage.PlacementGridCreated, PlacementGrid ) );
                MovementGrid = new MovementGrid( TerrainGrid );
                Messenger.Broadcast( MessangerMessage.MovementGridCreated, new CreationMessage<MovementGrid>( MessangerMessage.MovementGridCreated, MovementGrid ) );
                GridSystem = new GridSystem( TerrainGrid, PlacementGrid, MovementGrid );
                Messenger.Broadcast( MessangerMessage.GridSystemCreated, new CreationMessage<GridSystem>( MessangerMessage.GridSystemCreated, GridSystem ) );
                break;
			case MessangerMessage.PlacementGridCreated:
				PlacementGrid = (PlacementGrid)message.GetObject();
				break;
			case MessangerMessage.MovementGridCreated:
				MovementGrid = (MovementGrid)message.GetObject();
				break;
			case MessangerMessage.GridSystemCreated:
				GridSystem = (GridSystem)message.GetObject();
				break;
            case MessangerMessage.CursorsManagerCreated:
                CursorsManager = (ICursorsManager)message.GetObject();
                break;
		    case MessangerMessage.StructureSelectorCreated:
			    StructureSelector = (StructureSelector)message.GetObject();
			    break;
            case MessangerMessage.NotificationCenterCreated:
                NotificationCenter = (INotificationCenter)message.GetObject();
                break;
            case MessangerMessage.DialogBoxManagerCreated:
                DialogBoxManager = (IDialogBoxManager)message.GetObject();
                break;
            case MessangerMessage.InfoWindowManagerCreated:
                InfoWindowManager = (IInfoWindowManager)message.GetObject();
                break;
            case MessangerMessage.ObjectivesWindowManagerCreated:
                ObjectivesWindowManager = (IObjectivesWindowManager)message.GetObject();
                break;
            case MessangerMessage.IslandInfoWindowManagerCreated:
                IslandWindowManager = (IIslandInfoWindowManager)message.GetObject();
                break;
            case MessangerMessage.TerrainCursorObserverCreated:
                TerrainCursorObserver = (TerrainCursorObserver)message.GetObject();
                break;
            case MessangerMessage.CharactersDropObjectManagerCreated:
                CharactersDropObjectManager = (ICharactersDropObjectManager)message.GetObject();
                break;
        }
    }

    /// <summary>
    /// Used for time-dependent functions.
    /// </summary>
    /// <param name="dTime">Delta time, number of seconds passed since last update.</param>
    public void Update( float dTime )
    {
        // Managers update in this fixed order each frame; input is read last, after the simulation
        // has advanced.
        TaskManager.Update( dTime );

        UpgradesManager.Update( dTime );

        SmellManager.Update( dTime );

        EnvironmentManager.Update( dTime );

        GameEventsManager.Update( dTime );

        SoundManager.Update( dTime );

        InputManager.Update( dTime );
    }

    /// <summary>
    /// Used for time-dependent functions executed every late update.
    /// </summary>
    /// <param name="dTime">Delta time, number of seconds passed since last update.</param>
    public void LateUpdate( float dTime )
    {
        GUIModelsManager.LateUpdate( dTime );
    }

    public void FixedUpdate( float fixedDTime )
    {
        TaskManager.FixedUpdate( fixedDTime );
    }
}
