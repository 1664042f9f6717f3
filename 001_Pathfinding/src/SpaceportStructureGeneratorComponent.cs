/*
 * Sets up a spaceport and its transporter. Awake validates the required references, creates a
 * trigger-driven door controller over the door clip, and looks up the localized menu caption.
 * OnGenerateStructureData creates the transporter, builds the Spaceport around it and attaches the
 * transporter's orders menu. Docking state then switches the door between held open and automatic,
 * and FixedUpdate drives the door controller each physics step.
 */
using UnityEngine;

public class SpaceportStructureGeneratorComponent : StructureGeneratorComponent
{
    public float baseTransporterFlightTime;
    public int baseTransporterStorage = 10;
    public GameObject insideArea;
    public GameObject doorArea;
    public GameObject transporterPrefab;
    public Transform transporterSocket;
    public Transform gemGenerationPoint;
    public GameObject gemPrefab;
    public Animation animationObject;
    public AnimationClip doorState;
    public Transform doorSoundSource;
    public SoundInfoData doorSound;
    /// <summary>
    /// Only the fallback caption; Awake replaces it with localized text when a key is set.
    /// </summary>
    public string transporterMenuCaption = "Transporter";
    public string transporterMenuCaptionKey = string.Empty;
    /// <summary>
    /// Passed to the transporter menu provider as its format string for character counts.
    /// </summary>
    public string charactersCountDisplayFormat = "{0}";

    private DoorControllerTriggerBased doorController;

    private IVector3 DoorSoundSourcePosition
    {
        get;
        set;
    }
    public SoundInfo DoorSoundInfo
    {
        get;
        protected set;
    }

    private Spaceport Spaceport
    {
        get;
        set;
    }

    private void Awake()
    {
        if (insideArea == null)
        {
            throw new System.NullReferenceException("insideArea");
        }
        if (doorArea == null)
        {
            throw new System.NullReferenceException("doorArea");
        }
        if (transporterPrefab == null)
        {
            throw new System.NullReferenceException("transporterPrefab");
        }
        if (transporterSocket == null)
        {
            throw new System.NullReferenceException("transporterSocket");
        }
        if (animationObject == null)
        {
            throw new System.NullReferenceException("animationObject");
        }
        if (doorState == null)
        {
            throw new System.NullReferenceException("doorState");
        }
        if (gemGenerationPoint == null)
        {
            throw new System.NullReferenceException("gemGenerationPosition");
        }
        if (gemPrefab == null)
        {
            throw new System.NullReferenceException("gemPrefab");
        }

        AnimationUtils.AddAnimationClipWhenDifferentOrMissing(this.animationObject, this.doorState);
        AnimationState doorAnim = this.animationObject[this.doorState.name];
        // ClampForever holds the door clip on its last frame instead of snapping back, so an open
        // door stays open.
        doorAnim.wrapMode = WrapMode.ClampForever;
        this.doorController = new DoorControllerTriggerBased(this.doorArea, this.animationObject, doorAnim);

        if (!string.IsNullOrEmpty(this.transporterMenuCaptionKey))
        {
            // Runs in Awake, so the localized caption is ready before OnGenerateStructureData
            // passes it to the menu provider.
            this.transporterMenuCaption = GameRoot.Instance.TextManager.GetText(this.transporterMenuCaptionKey);
        }
    }
    protected override IStructure OnGenerateStructureData(GameObject gameObject,
        StructureOrientation orientation, IStructurePrebuildData prebuildData)
    {
        // A new transporter is created for each generated spaceport. SafeGetComponent supplies the
        // TransporterComponent whose Transporter is handed to the Spaceport.
        GameObject transporterObj = GameObject.Instantiate(this.transporterPrefab) as GameObject;
        TransporterComponent transporterComponent = ObjectUtils.SafeGetComponent<TransporterComponent>(transporterObj);

        this.Spaceport = new Spaceport(gameObject, orientation, prebuildData, this.insideArea, this.gemGenerationPoint,
            this.gemPrefab, this.transporterSocket, transporterComponent.Transporter,
            this.baseTransporterStorage, this.baseTransporterFlightTime);
        // Subscribes before the menu is attached, so every later dock change reaches the door.
        this.Spaceport.IsDocked.ValueChanged += Spaceport_IsDockedValueChanged;

        TransporterOrdersMenuModelProviderComponent transporterMenuProvider = transporterObj.gameObject.AddComponent<TransporterOrdersMenuModelProviderComponent>();
        transporterMenuProvider.Initialize(this.Spaceport, this.transporterMenuCaption, this.charactersCountDisplayFormat);

        return this.Spaceport;
    }
    private void FixedUpdate()
    {
        this.doorController.FixedUpdate();
    }
    private void Spaceport_IsDockedValueChanged(object sender, ValueChangedEventArgs<bool> args)
    {
        // While docked, the door is switched to manual and forced open. Undocking only returns it
        // to automatic, leaving the trigger logic to decide when it closes.
        if (args.Value)
        {
            this.doorController.ControllerType.Value = DoorControllerTriggerBased.DoorControllerState.Manual;
            this.doorController.CurrentDoorState.Value = DoorControllerTriggerBased.DoorState.Open;
        }
        else
        {
            this.doorController.ControllerType.Value = DoorControllerTriggerBased.DoorControllerState.Automatic;
        }
    }
}
