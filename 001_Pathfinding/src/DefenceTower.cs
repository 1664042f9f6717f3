using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/**
 * Defence tower
 */
public class DefenceTower : Structure
{
    #region Types

    [System.Serializable]
    public class FlameThrowerData
    {
        /** Horizontallly rotating part of flame thrower */
        public Transform flameThrower = null;
        /** Flame thrower nozzle */
        public Transform flameThrowerBarrel = null;
        /** Maximal distance from flame thrower to the target */
        public float flameThrowerRange = 10.0f;
        /** Maximal vertical angle that flame thrower can rotate */
        public float flameThrowerMaxVerticalAngle = 30.0f;
        /** Filter for objects which can block the raycast from flame thrower barrel to the character */
        public LayerMask occluders = new LayerMask();
        /** Angle between barrel direction and character position up to which flame thrower start firing */
        public float flameThrowerStartFiringMaxAngle = 15.0f;
        /** Component added to the flaming fire particle system */
        public ParticleCollisionWithCharacterEventComponent particleCollisionEvent = null;
        /** Number of seconds of firing per biomass */
        public float flamingTimePerBioMass = 1.0f;
        /** Number of damage points per single hit */
        public int damagePerHit = 1;
        /** Damage per second that is caused by fire after immediate contact with the flame */
        public float incinerationDamagePerSecond = 1;
        /** Number of seconds that character will be on fire */
        public float incinerationDuration = 10.0f;
        /** Minimal pause in flaming */
        public float minFlamingPause = 0.5f;
        /** Displayed Unity Inspector name */
        public string displayName = "Flame Tower";
        /** Display name key to localize the name */
        public string displayNameKey = string.Empty;
        /** Sound that is emitted by flame thrower */
        public SoundInfoData flameSound = null;
        /** Determines if the tower is using fuel */
        public bool isUsingFuel = true;
    }

    /** Data used to setup fear tower */
    [System.Serializable]
    public class FearTowerData
    {
        /** Rotating part of fear tower */
        public Transform fearTower = null;
        /** Position for spawned effect particle */
        public Transform effectPosition = null;
        /** Effect spawned when tower shoots */
        public GameObject effectPrefab = null;
        /** Animation component */
        public Animation animation = null;
        /** Clip with the animation of the effect */
        public AnimationClip effectAnimation = null;
        /** Number of electricity points consumend per shot */
        public int electricityPerShot = 0;
        /** Range of shooting */
        public float range = 0f;
        /** Time that it takes to spawn fear */
        public float spawnFearTime = 2;
        /** Energy points cost of usage */
        public int energyCostPerUse = 1;
        /** Filter for objects which can block the raycast from the tower to the character */
        public LayerMask occluders = new LayerMask();
        /** Displayed Unity Inspector name */
        public string displayName = "Fear Tower";
        /** Display name key to localize the name */
        public string displayNameKey = string.Empty;
        /** Fear tower activation sound data */
        public SoundInfoData activationSound = null;
        /** Determines if the tower is using energy */
        public bool isUsingElectricity = true;
    }

    /** Data used to setup the slow tower */
    [System.Serializable]
    public class SlowTowerData
    {
        /** Rotating part of the tower */
        public Transform slowTower = null;
        /** Filter for objects which can block the raycast from the tower to the character */
        public LayerMask occluders = new LayerMask();
        /** Rotiation part */
        public Transform effectPosition = null;
        /** Effect that is spawned at effectPosition when shooting */
        public GameObject effectPrefab = null;
        /** Projectile that is created on shooting */
        public GameObject projectilePrefab = null;
        /** Slow duration */
        public float slowDuration = 10;
        /** Slow percentage */
        public float slowValue = 0.5f;
        /** Number of PSI points consumed per single shot */
        public int psiPerShot = 1;
        /** Range of shooting */
        public float range = 10f;
        /** Displayed Unity Inspector name */
        public string displayName = "Slow Tower";
        /** Display name key to localize the name */
        public string displayNameKey = string.Empty;
        /** Slow tower shot sound data */
        public SoundInfoData shotSound = null;
        /** Determines if the tower is using energy */
        public bool isUsingPSI = true;
    }

    /// <summary>
    /// Numeric values are relied on by Level_Changed, which casts the structure level straight to
    /// this enum, so renumbering breaks the upgrade handlers.
    /// </summary>
    public enum DefenceTowerMode
    {
        _none = 0,
        Flame = 1,
        Fear = 2,
        Slow = 3
    }

    #endregion

    #region Fields

    /** Spell object providing energy requests */
    private IEnergyRequestsManager energyRequestsManager = null;
    /** Spell object providing biomass subtracting */
    private IBioMassStorageManager bioMassStorageManager = null;
    // The orders menu provider
    private OrdersMenuModelProvider ordersMenuModelProvider = null;

    #region Properties

    // The tower type
    private IValueObject<DefenceTowerMode> DefenceTowerType { get; set; }

    /** User-controlled menu model for starting or stopping the tower from the structure orders menu */
    private OnOffControlGUIModel IsTowerEnabledGUIModel { get; set; }

    // Original objects values
    private FlameThrowerData FlameThrowerDataObject { get; set; }
    private FearTowerData FearTowerDataObject { get; set; }
    private SlowTowerData SlowTowerDataObject { get; set; }

    // The predicate used for determining if a character can be targeted by tower
    private CharacterPredicatesCollection TargetsPredicate { get; set; }
    // Mask used for finding other characters
    private LayerMask CharactersLayer { get; set; }

    // Main orders menu model
    private IOrdersMenuModel MainOrdersMenuModel { get; set; }

    #endregion

    #region Flame Thrower

    // Current angle
    private float CurrentHorizontalAngle { get; set; }
    private float CurrentVerticalAngle { get; set; }
    // Velocity of current
    float currentHorizontalAngleVelocity;
    float currentVerticalAngleVelocity;
    // Rest pose angle
    private float RestPoseVerticalAngle { get; set; }
    private float RestPoseHorizontalAngle { get; set; }
    // Determines the tower is firing
    private IValueObject<bool> IsFlamerFiring { get; set; }
    // Remaining time of flaming too burn an additional biomass fuel
    private float FlameTimeAccumulation { get; set; }

    // Timer between
    private float currentFlamingPauseTime = 0.0f;

    // Objects set to be on fire with the time
    List<Tuple<IBurnSpellTarget, float>> burningObjects = new List<Tuple<IBurnSpellTarget, float>>();

    #endregion

    #region Fear Thrower

    /** Fear animation used to play the effect */
    private AnimationState FearAnimation { get; set; }
    
    // Determines that the tower is attacking 
    bool isFearTowerAttacking = false;
    float currentTimeToSpawnFear = 0; // Time until fear is spawned
    bool fearSpawned = false; // Determines the if the fear was spawned already

    // cached position of fear tower used to threat assessment
    private IVector3 FearTowerPosition { get; set; }

    // The structure's energy storage
    private EnergyStorage EnergyStorage { get; set; }

    #endregion

    #region Tower Upgrades

    // Tower upgradable progress states
    private TechnologyConditionTimeBasedProgressState FearTowerUpgradeProgressState { get; set; }
    private TechnologyConditionTimeBasedProgressState SlowTowerUpgradeProgressState { get; set; }
    private TechnologyConditionTimeBasedProgressState FlameTowerUpgradeProgressState { get; set; }

    #endregion

    #region Notifications

    // Resource notifications
    private ShowHideNotificationObject ElectricityNotification { get; set; }
    private ShowHideNotificationObject BioMassNotification { get; set; }
    private ShowHideNotificationObject PSINotification { get; set; }
    // Notification position
    private IVector3 NotificationPosition { get; set; }

    #endregion

    #region OrderMenu

    // Structure name
    private TextGUIModel StructureNameTextGUIModel { get; set; }

    #endregion

    #region Sounds
    // Position of flame thrower sound
    private IVector3 SoundPosition { get; set; }
    // Flame thrower sound data
    private ISoundData FlameThrowerSoundData { get; set; }
    // Flame thrower sound info
    private SoundInfo FlameThrowerSoundInfo { get; set; }
    // Fear tower activation sound info
    private SoundInfo FearTowerActivationSoundInfo { get; set; }
    // Slow tower shot sound info
    private SoundInfo SlowTowerShotSoundInfo { get; set; }

    #endregion

    #endregion

    #region Constructors

    public DefenceTower(GameObject gameObject,
                        StructureOrientation orientation,
                        IStructurePrebuildData prebuildData,
                        IVector3 notificationPosition,
                        FlameThrowerData flameThrowerData,
                        FearTowerData fearTowerData,
                        SlowTowerData slowTowerData,
                        IVector3 soundPosition,
                        CharacterPredicatesCollection targetsPredicate,
                        LayerMask charactersLayer) : base(gameObject, orientation, prebuildData)
    {
        // Default values
        SoundPosition = soundPosition;

        // Structure name
        StructureNameTextGUIModel = new TextGUIModel(Name);

        // Validation
        if (notificationPosition == null)
        {
            throw new System.ArgumentNullException("notificationPosition");
        }

        // Set up the notification
        ElectricityNotification = GameRoot.Instance.NotificationCenter.GetElectricityNotification(notificationPosition);
        BioMassNotification = GameRoot.Instance.NotificationCenter.GetBioMassNotification(notificationPosition);
        PSINotification = GameRoot.Instance.NotificationCenter.GetPSINotification(notificationPosition);
        NotificationPosition = notificationPosition;

        // Create the fear tower upgrade progress state
        FearTowerUpgradeProgressState = new TechnologyConditionTimeBasedProgressState(TechnologyName.DefenceTowerFear);
        FearTowerUpgradeProgressState.Completed +=
                new EventHandler((sender, args) => FearTowerUpgrade_Completed(sender, args));
        FearTowerUpgradeProgressState.Started +=
                new EventHandler((sender, args) => TowerUpgrade_Started(sender, args));

        // Create the slow tower upgrade progress state
        SlowTowerUpgradeProgressState = new TechnologyConditionTimeBasedProgressState(TechnologyName.DefenceTowerSlow);
        SlowTowerUpgradeProgressState.Completed +=
                new EventHandler((sender, args) => SlowTowerUpgrade_Completed(sender, args));
        SlowTowerUpgradeProgressState.Started +=
                new EventHandler((sender, args) => TowerUpgrade_Started(sender, args));

        // Create the flame tower upgrade progress state
        FlameTowerUpgradeProgressState = new TechnologyConditionTimeBasedProgressState(TechnologyName.DefenceTowerFlame);
        FlameTowerUpgradeProgressState.Completed +=
                new EventHandler((sender, args) => FlameTowerUpgrade_Completed(sender, args));
        FlameTowerUpgradeProgressState.Started +=
                new EventHandler((sender, args) => TowerUpgrade_Started(sender, args));

        // Create the corresponding value objects
        IsFlamerFiring = new ValueObject<bool>(this, false);
        IsFlamerFiring.ValueChanged += new EventHandler<ValueChangedEventArgs<bool>>(IsFlamerFiring_ValueChanged);

        DefenceTowerType = new ValueObject<DefenceTowerMode>(this, false);
        DefenceTowerType.ValueChanged += new EventHandler<ValueChangedEventArgs<DefenceTowerMode>>(DefenceTowerType_ValueChanged);

        // Validation
        if (flameThrowerData == null)
        {
            throw new ArgumentNullException("flameThrowerData");
        }

        if (!String.IsNullOrEmpty(flameThrowerData.displayNameKey))
        {
            flameThrowerData.displayName = GameRoot.Instance.TextManager.GetText(flameThrowerData.displayNameKey);
        }

        // Assign flame thrower data
        FlameThrowerDataObject = flameThrowerData;

        // Validation
        if (fearTowerData == null)
        {
            throw new ArgumentNullException("fearTowerData");
        }

        if (!String.IsNullOrEmpty(fearTowerData.displayNameKey))
        {
            fearTowerData.displayName = GameRoot.Instance.TextManager.GetText(fearTowerData.displayNameKey);
        }

        // Assign fear tower data
        FearTowerDataObject = fearTowerData;

        // Validation
        if (slowTowerData == null)
        {
            throw new ArgumentNullException("slowTowerData");
        }

        if (!String.IsNullOrEmpty(slowTowerData.displayNameKey))
        {
            slowTowerData.displayName = GameRoot.Instance.TextManager.GetText(slowTowerData.displayNameKey);
        }

        // Assign slow tower data
        SlowTowerDataObject = slowTowerData;

        // Validation
        if (targetsPredicate == null)
        {
            throw new System.ArgumentNullException("targetsPredicate");
        }

        // Assign the targetsPredicate
        TargetsPredicate = targetsPredicate;
        CharactersLayer = charactersLayer;

        // Get energy requests and biomass subtracting services for later use
        energyRequestsManager = GameRoot.Instance.ResourcesManager.EnergyRequestsManager;
        bioMassStorageManager = GameRoot.Instance.ResourcesManager.BioMassStorageManager;

        // Create control model for turning structure on and off
        IsTowerEnabledGUIModel = new OnOffControlGUIModel();
        IsTowerEnabledGUIModel.IsOn = true;

        // Create orders menu provider
        ordersMenuModelProvider = new OrdersMenuModelProvider(this);
        OrdersMenuModelProvider = ordersMenuModelProvider;

        // Must run after ordersMenuModelProvider is created, because RecreateOrdersMenus writes to
        // it.
        RecreateOrdersMenus();

        // Bind the orders menu model to the provider
        ordersMenuModelProvider.OrdersMenuModel = MainOrdersMenuModel;
        OrdersMenuModelProvider.Reseted += new EventHandler(
            (System.Object sender, EventArgs args) => OrdersMenuModelProvider_Reseted(sender, args));

        // Calculate rest pose angles
        CalculateRestPoseAngles();

        // Default current angles
        CurrentHorizontalAngle = RestPoseHorizontalAngle;
        CurrentVerticalAngle = RestPoseVerticalAngle;

        // Hide the flaming
        SetFlamingParticlesEmmision(false);

        if (FlameThrowerDataObject.particleCollisionEvent != null)
        {
            FlameThrowerDataObject.particleCollisionEvent.CollidedWithCharacter +=
                (object sender,
                 ParticleCollisionWithCharacterEventComponent.ParticleCollisionWithCharacterEventArgs args) => 
                FlameParticle_CollidedWithCharacter(sender, args);
        }

        // Cache the fear tower position
        FearTowerPosition = new Vector3Transform(FearTowerDataObject.fearTower);

        // Create energy storage for the structure
        int tankSize = 0;
        if (FearTowerDataObject.isUsingElectricity)
        {
            tankSize = FearTowerDataObject.electricityPerShot;
        }
        // Tank holds two shots' worth of electricity, so with electricityPerShot 5 the storage
        // caps at 10; a tower not using electricity gets a zero-size tank.
        this.EnergyStorage = new EnergyStorage(this, tankSize * 2);

        // Turn off the energy storage (it's activated with fear tower activation)
        this.EnergyStorage.Enabled = false;

        // Init the fear animation
        AnimationUtils.AddAnimationClipWhenDifferentOrMissing(FearTowerDataObject.animation,
                                                              FearTowerDataObject.effectAnimation);

        // Indexing by clip name needs the clip added above first; otherwise the lookup finds no
        // state.
        FearAnimation = FearTowerDataObject.animation[FearTowerDataObject.effectAnimation.name];

        FearAnimation.enabled = true;
        // Speed 0 is the idle marker: UpdateFearTowerAttack starts an attack only when speed is 0
        // and resets it to 0 when the clip finishes.
        FearAnimation.speed = 0.0f;
        FearAnimation.weight = 1.0f;

        // Set up default level
        Level = 0;

        // Add level changed handler
        LevelChanged += new EventHandler<ValueChangedEventArgs<int>>(Level_Changed);
    }

    #endregion

    #region Handlers

    /// <summary>
    /// Shared by all three upgrades: once one upgrade starts, the menu is rebuilt and hides the
    /// other two options.
    /// </summary>
    private void TowerUpgrade_Started(object sender, EventArgs args)
    {
        // Upgrade started -> update the orders menu
        RecreateOrdersMenus();
    }

    private void FearTowerUpgrade_Completed(object sender, EventArgs args)
    {
        // Set the new level
        Level = 2;
    }

    private void FlameTowerUpgrade_Completed(object sender, EventArgs args)
    {
        // Set the new level
        Level = 1;
    }

    private void SlowTowerUpgrade_Completed(object sender, EventArgs args)
    {
        // Set the new level
        Level = 3;
    }

    private void Level_Changed(object sender, ValueChangedEventArgs<int> args)
    {
        // Level doubles as the tower mode: 0 is unupgraded, 1 Flame, 2 Fear, 3 Slow, matching the
        // numbers set by the three upgrade-completed handlers and the DefenceTowerMode values.
        int defenceTowerType = args.Value;

        // Validation
        if (!Enum.IsDefined(typeof(DefenceTowerMode), defenceTowerType))
        {
            throw new GameException("Level and DefenceTowerMode value mismatch");
        }

        // Other handling
        DefenceTowerType.Value = (DefenceTowerMode)defenceTowerType;

        // Play sound
        ISoundInfo soundInfo = new SoundInfo(SoundName.UpgradeCompleted, true) { IgnoreTimeScale = true };
        GameRoot.Instance.SoundManager.PlaySound(soundInfo);
    }

    // Calculates rest pose flame thrower angles
    private void CalculateRestPoseAngles()
    {
        var eulerAngles = FlameThrowerDataObject.flameThrower.eulerAngles;
        RestPoseHorizontalAngle = eulerAngles.y;
        RestPoseVerticalAngle = eulerAngles.x;
    }

    // The provider reseted - assign the back menu model
    private void OrdersMenuModelProvider_Reseted(object sender, EventArgs args)
    {
        // After a provider reset, the main model is bound again so the menu does not stay on a
        // sub-menu.
        ordersMenuModelProvider.OrdersMenuModel = MainOrdersMenuModel;
    }

    // Creates main orders menu model
    private IOrdersMenuModel CreateMainOrdersMenuModel() 
    {
        // Create the tower model
        OrdersMenuModel ordersMenuModel = new OrdersMenuModel();

        // Add menu items
        ordersMenuModel.Add(new OrdersMenuModelItem(OrdersMenuGUIModels.OrdersMenuCaption, StructureNameTextGUIModel));

        // For canceling the orders menu
        ordersMenuModel.Add(new CancelButtonOrdersMenuItem());

        // For tunring structure on and off
        ordersMenuModel.Add(new OrdersMenuModelItem(OrdersMenuGUIModels.OrdersMenuOnOff, IsTowerEnabledGUIModel));

        // For demolishing structures
        ordersMenuModel.Add(new DemolishStructureOrdersMenuItem(this));

        // If this is the basic, not yet upgraded tower
        if (DefenceTowerType.Value == DefenceTowerMode._none)
        {
            // Whether the tech to enhance fear tower is in progress
            bool isFearTechRunning = FearTowerUpgradeProgressState.IsRunning.Value;
            // Whether the tech to enhance slow tower is in progress
            bool isSlowTechRunning = SlowTowerUpgradeProgressState.IsRunning.Value;
            // Whether the tech to enhance flame tower is in progress
            bool isFlameTechRunning = FlameTowerUpgradeProgressState.IsRunning.Value;

            // For upgrading this structure if slow or flame upgrade is not running yet
            if (!isSlowTechRunning && !isFlameTechRunning)                                                            
            {
                ordersMenuModel.Add(new AutoPayButtonOrdersMenuItem(DefenceTowerMenuGUIModels.FearTowerUpgrade,
                                                                    TechnologyName.DefenceTowerFear,
                                                                    FearTowerUpgradeProgressState.GetGUIModel()));
            }

            // For upgrading this structure if fear or flame thrower upgrade is not running yet
            if (!isFearTechRunning && !isFlameTechRunning)
            {
                ordersMenuModel.Add(new AutoPayButtonOrdersMenuItem(DefenceTowerMenuGUIModels.SlowTowerUpgrade,
                                                                    TechnologyName.DefenceTowerSlow,
                                                                    SlowTowerUpgradeProgressState.GetGUIModel()));
            }

            // For upgrading this structure if fear or slow thrower upgrade is not running yet
            if (!isFearTechRunning && !isSlowTechRunning)
            {
                ordersMenuModel.Add(new AutoPayButtonOrdersMenuItem(DefenceTowerMenuGUIModels.FlameTowerUpgrade,
                                                                    TechnologyName.DefenceTowerFlame,
                                                                    FlameTowerUpgradeProgressState.GetGUIModel()));
            }
        }

        // We are done: return the model
        return ordersMenuModel;
    }

    // Recreates orders menus
    private void RecreateOrdersMenus() 
    {
        // Destroy existing main menu model
        if (MainOrdersMenuModel != null)
        {
            // The old model is destroyed before a new one is made, so the provider never keeps a
            // destroyed model.
            MainOrdersMenuModel.Destroy();
        }

        // Recreate the orders menum odel
        MainOrdersMenuModel = CreateMainOrdersMenuModel();

        // Bind the orders menu model to the provider
        ordersMenuModelProvider.OrdersMenuModel = MainOrdersMenuModel;
    }

    // Flaming is started or stopped
    private void IsFlamerFiring_ValueChanged(object sender, ValueChangedEventArgs<bool> args)
    {
        // Process sound effects
        if (FlameThrowerSoundInfo != null)
        {
            if (args.Value)
            {
                // The returned sound data is kept so a later stop can fade that same looping
                // instance.
                FlameThrowerSoundData = GameRoot.Instance.SoundManager.PlaySound(FlameThrowerSoundInfo);
            }
            else if (FlameThrowerSoundData != null)
            {
                // Stopping fades the sound over one second instead of cutting it; the reference is
                // cleared so the next start plays a new instance.
                DimnishSoundTask dimnishSoundTask = new DimnishSoundTask(FlameThrowerSoundData, 1, true);
                GameRoot.Instance.TaskManager.Add(dimnishSoundTask);
                FlameThrowerSoundData = null;
            }
        }

        SetFlamingParticlesEmmision(args.Value);
    }

    private void SetFlamingParticlesEmmision(bool enabled) 
    {
        // Searches the barrel hierarchy on every call, so every particle system under the nozzle
        // is toggled together.
        List<ParticleSystem> particleSystems =
            ObjectUtils.FindComponentsDown<ParticleSystem>(FlameThrowerDataObject.flameThrowerBarrel);
        
        foreach (ParticleSystem ps in particleSystems) 
        {
            ps.enableEmission = enabled;
        }
    }

    // DefenceTowerType was changed - need to setup the tower
    private void DefenceTowerType_ValueChanged(object sender, ValueChangedEventArgs<DefenceTowerMode> args)
    {
        SetDefenceTower(args.Value);
    }

    // Setup defence tower upgrade
    private void SetDefenceTower(DefenceTowerMode towerMode)
    {
        // All three forms are hidden first and only the selected one is shown again; _none leaves
        // them all hidden.
        FlameThrowerDataObject.flameThrower.gameObject.SetActive(false);
        FearTowerDataObject.fearTower.gameObject.SetActive(false);
        SlowTowerDataObject.slowTower.gameObject.SetActive(false);

        // By default, disable energy storage
        EnergyStorage.Enabled = false;

        // Set no resources missing
        ElectricityNotification.Hide();
        PSINotification.Hide();
        BioMassNotification.Hide();

        StructureNameTextGUIModel.Text = Name;

        // If there is a fuel sound, deactivate it
        if (FlameThrowerSoundData != null)
        {
            // A looping flame sound still playing would outlive the switch to another mode, so it
            // is destroyed here without fading.
            FlameThrowerSoundData.Destroy();
            FlameThrowerSoundData = null;
        }

        switch(towerMode) {
            case DefenceTowerMode.Flame:
                FlameThrowerDataObject.flameThrower.gameObject.SetActive(true);
                StructureNameTextGUIModel.Text = FlameThrowerDataObject.displayName;
                // If there is a flamethrower sound, save its infoInfoData to create a new one when flame thrower activats
                if (FlameThrowerDataObject.flameSound != null && FlameThrowerDataObject.flameSound.soundName != SoundName._none)
                {
                    // Stored as info and not played here; IsFlamerFiring_ValueChanged plays it
                    // each time firing starts.
                    FlameThrowerSoundInfo = new SoundInfo(FlameThrowerDataObject.flameSound);
                    FlameThrowerSoundInfo.Position = SoundPosition;
                    FlameThrowerSoundInfo.Loop = true;
                }

                break;
            
            case DefenceTowerMode.Fear:
                FearTowerDataObject.fearTower.gameObject.SetActive(true);
                EnergyStorage.Enabled = true;
                StructureNameTextGUIModel.Text = FearTowerDataObject.displayName;

                if (FearTowerDataObject.activationSound != null &&
                    FearTowerDataObject.activationSound.soundName != SoundName._none)
                {
                    FearTowerActivationSoundInfo = new SoundInfo(FearTowerDataObject.activationSound, true);
                    FearTowerActivationSoundInfo.Position = SoundPosition;
                }
                break;

            case DefenceTowerMode.Slow:
                SlowTowerDataObject.slowTower.gameObject.SetActive(true);
                StructureNameTextGUIModel.Text = SlowTowerDataObject.displayName;

                if (SlowTowerDataObject.shotSound != null &&
                    SlowTowerDataObject.shotSound.soundName != SoundName._none)
                {
                    SlowTowerShotSoundInfo = new SoundInfo(SlowTowerDataObject.shotSound, true);
                    SlowTowerShotSoundInfo.Position = SoundPosition;
                }
                break;
        }

        // The orders menu differ for the tower types
        RecreateOrdersMenus();
    }

    #endregion

    #region Updates

    #region Main

    // Updates defence towers upgrade progress
    public override void OnUpdate(float dTime)
    {
        base.OnUpdate(dTime);

        FearTowerUpgradeProgressState.Update(dTime);
        SlowTowerUpgradeProgressState.Update(dTime);
        FlameTowerUpgradeProgressState.Update(dTime);
    }

    // Updates defence towers
    public override void OnFixedUpdate(float dTime)
    {
        base.OnFixedUpdate(dTime);

        // Exactly one branch runs because the mode is a single value; _none updates nothing.
        if (DefenceTowerType.Value == DefenceTowerMode.Flame)
        {
            UpdateFlameTower(dTime);
        }

        if (DefenceTowerType.Value == DefenceTowerMode.Fear)
        {
            UpdateFearTower(dTime);
        }

        if (DefenceTowerType.Value == DefenceTowerMode.Slow)
        {
            UpdateSlowTower(dTime);
        }
    }

    #endregion

    #region Flame Tower

    private void UpdateFlameTower(float dTime)
    {
        // Check the burning objects
        for (int i = burningObjects.Count - 1; i >= 0; i--)
        {
            var burningObject = burningObjects[i];
            // Tuple here must allow writing Item2; the decrement only lasts if the tuple is a
            // reference type.
            burningObject.Item2 -= dTime;
            if (burningObject.Item2 <= 0)
            {
                burningObjects.RemoveAt(i);
            }
        }

        // Global objective is to find the closest target in the range and set-up the barrel and particle system
        // target-character position and direction to hit it

        // Step 1: get characters within the range
        Vector3 flameThrowerPosition = FlameThrowerDataObject.flameThrower.position;
        Collider[] charactersInRange = PhysicsUtils.OverlapSphereFix(flameThrowerPosition,
                                                                     FlameThrowerDataObject.flameThrowerRange,
                                                                     CharactersLayer);

        // Set values to rest pose setting
        float verticalAngle = RestPoseVerticalAngle;
        float horizontalAngle = RestPoseHorizontalAngle;

        bool shouldStartFiring = false;

        // A disabled tower or an empty sphere keeps the rest-pose angles, so the barrel swings
        // back to rest.
        if (IsTowerEnabledGUIModel.IsOn && charactersInRange.Length > 0)
        {
            // Step.2-3: Get list of characters dictionariy-mapped to the distance id distonce less that the range and that can be visible by tower (not obstructed by level geometry)
            Vector3 position = FlameThrowerDataObject.flameThrower.position;
            List<KeyValuePair<float, ICharacter>> availableCharacters =
                GetCharactersInRange(position, FlameThrowerDataObject.flameThrowerRange, FlameThrowerDataObject.occluders);

            // Step 4: If there are no characters return 
            if (availableCharacters.Count > 0)
            {
                // Step 5. Sort characters by proximity
                availableCharacters.Sort(
                    (KeyValuePair<float, ICharacter> x, KeyValuePair<float, ICharacter> y) => {
                        return Comparer<float>.Default.Compare(x.Key, y.Key);
                });

                // Step 6. Iterate from closests to furthest find the first one everything neccesary to determine the one

                // Default max vertical angle
                float maxVerticalAngle = FlameThrowerDataObject.flameThrowerMaxVerticalAngle;
                // Closest character is the fallback; if none is inside the vertical limit the
                // tower still aims at it, with the angle clamped below.
                ICharacter target = availableCharacters[0].Value;

                for (int i = 0; i < availableCharacters.Count; i++)
                {
                    // But for determining we need an angle
                    Vector3 targetDirectioVertical = (availableCharacters[i].Value.BodyCenter - position).normalized;
                    // Asin of the y component gives elevation in degrees, negated because a
                    // positive x euler rotation tips the forward vector downward in Unity.
                    float verticalAnglesXZ =
                        -Mathf.Rad2Deg * Mathf.Asin(targetDirectioVertical.y);

                    // Step 6-3. ? Rotation angle is not enough -> skip
                    if (verticalAnglesXZ > maxVerticalAngle || verticalAnglesXZ < -maxVerticalAngle)
                    {
                        continue;
                    }

                    // Step 6-4. ? All right - we'got the target
                    target = availableCharacters[i].Value;
                    break;
                }

                Vector3 targetPosition = target.BodyCenter;
                Vector3 targetVelocity = target.CharacterModel.CharacterCollider.rigidbody.velocity;

                // Calculate vertical angle
                Vector3 targetDirection = Vector3.forward;

                if (FlameThrowerDataObject.particleCollisionEvent != null &&
                    FlameThrowerDataObject.particleCollisionEvent.ParticleSystem)
                {
                    float bulletSpeed = FlameThrowerDataObject.particleCollisionEvent.ParticleSystem.startSpeed;

                    // Leads the target using the flame particle start speed and the target
                    // rigidbody velocity, so the aim points where the flame meets a moving
                    // character.
                    targetDirection = PhysicsUtils.FindInterceptVector(flameThrowerPosition,
                                                                       bulletSpeed,
                                                                       targetPosition,
                                                                       targetVelocity).normalized;

                    verticalAngle = -Mathf.Rad2Deg * Mathf.Asin(targetDirection.y);
                    verticalAngle = Mathf.Clamp(
                        verticalAngle,
                        -FlameThrowerDataObject.flameThrowerMaxVerticalAngle,
                        FlameThrowerDataObject.flameThrowerMaxVerticalAngle);

                    // Signed yaw around world up from world forward, matching the y euler angle
                    // used for the rotation below.
                    horizontalAngle = MathUtils.AngleSigned(Vector3.forward, targetDirection, Vector3.up);
                }
                else
                {
                    targetDirection = (targetPosition - flameThrowerPosition).normalized;

                    verticalAngle = -Mathf.Rad2Deg * Mathf.Asin(targetDirection.y);
                    verticalAngle = Mathf.Clamp(
                                                verticalAngle,
                                                -FlameThrowerDataObject.flameThrowerMaxVerticalAngle,
                                                FlameThrowerDataObject.flameThrowerMaxVerticalAngle);

                    horizontalAngle = MathUtils.AngleSigned(Vector3.forward, targetDirection, Vector3.up);
                }

                // Check the angle between current vector been and direction to the target - whether it's enought to start fire
                // I don't use ScalarAngle method because it's better to be free with calculating from the target enemay and setting the particle system
                // and the ray - barrel value comaprision don't need much time
                float fireAngle =
                    Vector3.Angle(FlameThrowerDataObject.flameThrowerBarrel.forward,
                                 targetDirection);

                if (fireAngle <= FlameThrowerDataObject.flameThrowerStartFiringMaxAngle)
                {
                    shouldStartFiring = true;
                }
            }
        }

        // While firing the pause timer is held at minFlamingPause; it only counts down once firing
        // stops, enforcing a gap of at least that long before the next burst.
        if (IsFlamerFiring.Value) // Reset the pause in flaming
        {
            currentFlamingPauseTime = FlameThrowerDataObject.minFlamingPause;
        }
        else
        {
            currentFlamingPauseTime -= dTime;
        }

        bool shouldFirePause = IsFlamerFiring.Value || currentFlamingPauseTime <= 0;

        // ? There are not enough biomass
        bool shouldDisplayFuelNotification = false;
        bool canFlame = true;
        if (FlameThrowerDataObject.isUsingFuel)
        {
            // ? Is time to burn an other biomass
            if (FlameTimeAccumulation <= 0)
            {
                // Draws at most one biomass per frame. With flamingTimePerBioMass 1.0 each unit
                // buys one second of fire.
                int bioMassUsed = GameRoot.Instance.ResourcesManager.BioMassStorageManager.GetSubtracted(1);

                // When nothing is drawn the accumulator stays at or below zero, the notification
                // shows and canFlame becomes false.
                FlameTimeAccumulation += FlameThrowerDataObject.flamingTimePerBioMass * bioMassUsed;

                if (bioMassUsed == 0)
                {
                    shouldDisplayFuelNotification = true;
                }
            }

            // Fuel is drawn even when there is no target whenever the accumulator is empty, so one
            // unit can be taken ahead of need.
            if (FlameTimeAccumulation <= 0)
            {
                canFlame = false;
            }
        }
        // Show that the tower needs fuel
        BioMassNotification.SetVisibility(shouldDisplayFuelNotification);

        // ? Fire
        bool shouldFire = shouldStartFiring && shouldFirePause && canFlame;

        if (shouldFire && FlameThrowerDataObject.isUsingFuel)
        {
            // Fuel time is spent only on frames that actually fire.
            FlameTimeAccumulation -= dTime;
        }

        IsFlamerFiring.Value = (shouldFire);

        // The game object must be updated not from InputController
        CurrentHorizontalAngle =
            Mathf.SmoothDampAngle(CurrentHorizontalAngle, // Current
                                  horizontalAngle, // Target value
                                  ref currentHorizontalAngleVelocity, //Current velocity, will be modified
                                  0.5f, // Smooth Time - aproximate ammount of time to reach the value
                                  180f, // Max speed
                                  dTime); // Delta time

        CurrentVerticalAngle =
            Mathf.SmoothDampAngle(CurrentVerticalAngle, // Current
                                  verticalAngle, // Target value
                                  ref currentVerticalAngleVelocity, //Current velocity, will be modified
                                  0.5f, // Smooth Time - aproximate ammount of time to reach the value
                                  180f, // Max speed
                                  dTime); // Delta time

        // Euler order is pitch then yaw with no roll; the rest pose also comes from these two axes
        // only.
        FlameThrowerDataObject.flameThrower.rotation = Quaternion.Euler(CurrentVerticalAngle, CurrentHorizontalAngle, 0);
    }

    /** One of particles has collided with a character, inflict damage and set him on fire */
    private void FlameParticle_CollidedWithCharacter(object sender,
            ParticleCollisionWithCharacterEventComponent.ParticleCollisionWithCharacterEventArgs args)
    {
        // Burn-immune characters take no hit damage but still reach the burning step below.
        if (!args.Character.CharacterModel.burnImmune) {
            // Inflict damage
            IStatusAI aiStatus = args.Character.AgentAI as IStatusAI;
            aiStatus.SufferDamage(new Vector3Wrapper(Position), FlameThrowerDataObject.damagePerHit);
        }
        // Set on fire
        BurnSpellTargetComponent burnComponent =
                ObjectUtils.FindComponentUp<BurnSpellTargetComponent>(args.Character.AgentRoot.transform);
        if (burnComponent != null && burnComponent.BurnSpellTarget != null)
        {
            // If character is already burning do not burn it again
            foreach (var burningObject in burningObjects)
            {
                if (burningObject.Item1 == burnComponent.BurnSpellTarget)
                {
                    return;
                }
            }

            // Burn the character
            burnComponent.BurnSpellTarget.Burn(new BurnSpellData(0, FlameThrowerDataObject.incinerationDamagePerSecond,
                                                                 FlameThrowerDataObject.incinerationDuration, 0),
                                               null);
            burningObjects.Add(new Tuple<IBurnSpellTarget, float>(burnComponent.BurnSpellTarget, FlameThrowerDataObject.incinerationDuration));
        }
    }

    #endregion

    #region Fear Tower

    private void UpdateFearTower(float dTime)
    {
        // While an attack runs, no energy check or new target search is made; a shot's cost is
        // paid once at the start.
        if (isFearTowerAttacking)
        {
            UpdateFearTowerAttack(dTime);
            return;
        }

        // ? Do we have sufficient amount of energy?
        if (FearTowerDataObject.isUsingElectricity && 
                EnergyStorage.CurrentValue < FearTowerDataObject.electricityPerShot)
        {
            // Display energy notification
            ElectricityNotification.Show();

            // Nah, we lack the electricity. So we are waiting energy to accum
            return;
        }
        ElectricityNotification.Hide();

        // Find any attack target
        List<KeyValuePair<float, ICharacter>> availableCharacters =
                GetCharactersInRange(FearTowerDataObject.fearTower.position, FearTowerDataObject.range,
                                FearTowerDataObject.occluders);

        // Energy is checked before the on/off state, so a switched-off tower with too little
        // energy still shows the electricity warning.
        if (IsTowerEnabledGUIModel.IsOn && availableCharacters.Count > 0)
        {
            // Lets burst!
            isFearTowerAttacking = true;

            // We are using energy - spare some
            if (FearTowerDataObject.isUsingElectricity)
            {
                EnergyStorage.GetEnergy(FearTowerDataObject.electricityPerShot);
            }
        }
    }

    // Updates the fear tower if activated
    private void UpdateFearTowerAttack(float dTime)
    {
        // If the animation is not started: start it and happy fearing
        if (FearAnimation.speed == 0.0f)
        {
            // Fear is applied spawnFearTime seconds after the animation starts, not at once, so
            // the effect lines up with the tower motion.
            currentTimeToSpawnFear = FearTowerDataObject.spawnFearTime;
            fearSpawned = false;

            // Start the animation
            FearAnimation.speed = 1.0f;

            // Spawn the effect
            Transform effectPosition = FearTowerDataObject.effectPosition;
            GameObject effect = UnityEngine.Object.Instantiate(FearTowerDataObject.effectPrefab, effectPosition.position, effectPosition.rotation) as GameObject;

            // Play the activation sound
            if (FearTowerActivationSoundInfo != null)
            {
                GameRoot.Instance.SoundManager.PlaySound(FearTowerActivationSoundInfo);    
            }
        }

        // Conuts time until fear should be spawned - basically it just waits time that will be needed to spawn fear, but fear will be appeared when 
        // tower is already rotated
        currentTimeToSpawnFear -= dTime;

        // ! Should spawn fear in some secons - if that has not happen yet
        if (!fearSpawned && currentTimeToSpawnFear <= 0)
        {
            // ! Fear effect spawned
            fearSpawned = true;

            // Find all threates around
            List<KeyValuePair<float, ICharacter>> availableCharacters = GetCharactersInRange(FearTowerDataObject.fearTower.position,
                                                                                             FearTowerDataObject.range, FearTowerDataObject.occluders);

            foreach (ICharacter character in availableCharacters.ConvertAll<ICharacter>((x => x.Value)))
            {
                // Step. By ISensesAI that all AI threats implement press them and hold
                ISensesAI sensesAI = character.AgentAI as ISensesAI;

                if (sensesAI != null)
                {
                    // Records the tower as a threat position in each AI's memory; characters whose
                    // AI lacks ISensesAI are skipped.
                    sensesAI.ThreatsMemory.AddPosition(FearTowerPosition, true);
                }
            }
        }

        // Check if the attack animation is compleated
        if (FearAnimation.normalizedTime >= 1.0f)
        {
            isFearTowerAttacking = false;
            FearAnimation.speed = 0.0f;
            FearAnimation.time = 0.0f;
        }
    }

    #endregion

    #region Slow Tower

    // Current slow tower spell
    GameObject SlowTowerCurrentEffect { get; set; }

    private void UpdateSlowTower(float dTime)
    {
        // Only one slow effect at a time - the tower is controlling one character only
        if (SlowTowerCurrentEffect != null)
        {
            return;
        }

        // ? Do we have sufficient amount of energy?
        IPSIManager psiManager = GameRoot.Instance.ResourcesManager.PSIManager;
        if (SlowTowerDataObject.isUsingPSI && 
                psiManager.CurrentAmmount.Value < SlowTowerDataObject.psiPerShot)
        {
            // Display psi notification
            PSINotification.Show();

            // Nah, we lack the PSI. So we are waiting it to accum
            return;
        }
        PSINotification.Hide();

        // Find any attack target
        List<KeyValuePair<float, ICharacter>> availableCharacters =
                GetCharactersInRange(SlowTowerDataObject.slowTower.position, SlowTowerDataObject.range,
                        SlowTowerDataObject.occluders);

        // Filert out slowed
        for (int i = availableCharacters.Count - 1; i >= 0; i--)
        {
            if (availableCharacters[i].Value.CharacterModel.IsSlowed.Value)
            {
                availableCharacters.RemoveAt(i);
            }
        }

        if (IsTowerEnabledGUIModel.IsOn && availableCharacters.Count > 0)
        {
            // Sort by proximity
            availableCharacters.Sort(
                (KeyValuePair<float, ICharacter> x, KeyValuePair<float, ICharacter> y) => {
                return Comparer<float>.Default.Compare(x.Key, y.Key);
            });
            
            // We are using PSI - spare some
            if (SlowTowerDataObject.isUsingPSI)
            {
                // PSI is subtracted before the projectile is created, so it is spent even if the
                // projectile misses.
                psiManager.Sub(SlowTowerDataObject.psiPerShot);
            }

            // Play the activation sound
            if (SlowTowerShotSoundInfo != null)
            {
                GameRoot.Instance.SoundManager.PlaySound(SlowTowerShotSoundInfo);
            }

            // ? Turn on the animation - there should be some visual effect, cause it end near - would hit the target
            Transform effectPosition = SlowTowerDataObject.effectPosition;
            SlowTowerCurrentEffect = UnityEngine.Object.Instantiate(SlowTowerDataObject.effectPrefab, effectPosition.position, effectPosition.rotation) as GameObject;
                
            // And we turn on the spell model!

            // Creatre the spell
            GameObject spellGameObject = UnityEngine.Object.Instantiate(SlowTowerDataObject.projectilePrefab, 
                                      SlowTowerDataObject.effectPosition.position,
                                      SlowTowerDataObject.effectPosition.rotation) as GameObject;

            GuidedProjectileComponent spellComponent = spellGameObject.GetSafeComponent<GuidedProjectileComponent>();

            // The projectile homes on the closest unslowed character at the moment of the shot.
            spellComponent.Initialize(new Vector3Character(availableCharacters[0].Value, true));
            spellComponent.OnHit +=
                new EventHandler<GuidedProjectileComponent.ProjectileOnHitEventArgs>(
                (object sender, GuidedProjectileComponent.ProjectileOnHitEventArgs args) => {

                // Friendly fire - no one gets hurt
                StructureComponent structureComponent =
                    ObjectUtils.FindComponentUp<StructureComponent> (args.Other.transform);
                // A hit on this tower's own collider is ignored and the projectile stays alive.
                if (structureComponent != null && structureComponent.Structure == this)
                {
                    return;
                }

                // Slow the enemy if he's hit
                ICharacterComponent characterComponent = 
                    ObjectUtils.FindComponentUp<ICharacterComponent>(args.Other.transform);
                if (characterComponent != null)
                {
                    ICharacter character = characterComponent.Character;
                    SlowSpellTargetComponent slowTarget = 
                        ObjectUtils.FindComponentUp<SlowSpellTargetComponent>(character.AgentRoot.transform);
                    if (slowTarget != null && slowTarget.SlowSpellTarget != null)
                    {
                        // Slow data is passed as an array ordered value then duration, for example
                        // 0.5 and 10 seconds.
                        SlowSpellData data = new SlowSpellData(new float[]{ SlowTowerDataObject.slowValue, SlowTowerDataObject.slowDuration});
                        slowTarget.SlowSpellTarget.Slow(data);
                    }
                }
                // Any hit other than on this tower ends the projectile, even one that hits no
                // character.
                args.DestroyProjectile = true;
            });

        } // END. Iff there is a attack target
    }

    #endregion

    #region Utils

    private List<KeyValuePair<float, ICharacter>> GetCharactersInRange(Vector3 origin, float range, LayerMask occluders) {
        // A zero occluder mask skips the visibility raycast, so every character in range counts as
        // visible.
        int mask = occluders.value;

        Collider[] charactersInRange = PhysicsUtils.OverlapSphereFix(origin, range, CharactersLayer);

        List<KeyValuePair<float, ICharacter>> availableCharacters = new List<KeyValuePair<float, ICharacter>>(charactersInRange.Length);

        foreach (var collider in charactersInRange)
        {
            // Step.1 Find the component
            ICharacterComponent characterComponent = 
                    ObjectUtils.FindComponentUp<ICharacterComponent>(collider.transform);
            
            // Step 1. Iff that is not an character, skip him
            if (characterComponent == null)
            {
                continue;
            }

            // Step 2. Iff character is destroyed or disabled, let him be
            ICharacter character = characterComponent.Character;
            if (character == null || character.IsDestroyed || !character.Enabled)
            {
                continue;
            }

            // Step 3: Checked with target-predicate
            if (!TargetsPredicate.Result(character)) 
            {
                continue;
            }

            // Step 4. Iff character isn't visible, skip him
            if (mask != 0)
            {
                Vector3 rayDirection = character.BodyCenter - origin;
                // The ray stops at the body centre, so only geometry between the tower and the
                // character blocks it.
                bool isOccluded = 
                    Physics.Raycast(origin, rayDirection.normalized, rayDirection.magnitude, mask);

                if (isOccluded)
                {
                    continue;
                }
            }

            // Step 5. Add it to the list
            availableCharacters.Add(new KeyValuePair<float, ICharacter>((character.Position - origin).magnitude, character));
        }

        return availableCharacters;
    }

    #endregion

    #endregion

    #region Deinitializers

    // Releases the notifications
    protected override void OnDestroy() 
    {
        base.OnDestroy();
        
        // Destroy notification
        ElectricityNotification.Release();
        BioMassNotification.Release();
        PSINotification.Release();
    }

    #endregion
}
