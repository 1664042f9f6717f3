/*
 * Builds the guardians structure and runs a trigger-driven door on it, with a sound on each door
 * state change. Start checks the references and prepares the door sound at its source, falling
 * back to this transform. It also prepares the open and close animation states and hands them to
 * DoorControllerTriggerBased, which FixedUpdate advances every physics step.
 * OnGenerateStructureData creates the Guardians structure from the inside area and the
 * notification position.
 */
using UnityEngine;

public class GuardiansStructureGeneratorComponent : StructureGeneratorComponent
{
	public Animation animationObject;
	
	public AnimationClip doorOpen;
	public AnimationClip doorClose;
	
	public Transform insideArea;
	public GameObject doorArea;
	
	public Transform notificationPosition;
	
	public Transform doorSoundSource;
	public SoundInfoData doorSound;
	
	private IVector3 DoorSoundSourcePosition { get; set; }
	public SoundInfo DoorSoundInfo { get; protected set; }
	
	private AnimationState doorOpenAnim;
	private AnimationState doorCloseAnim;
	
	private DoorControllerTriggerBased doorController;
	
	private Guardians Guardians { get; set; }

    #region MonoBehaviour

    void Start()
    {
    	if (insideArea == null)
    	{
    		throw new System.NullReferenceException("insideArea");
    	}
    	if (doorArea == null)
    	{
    		throw new System.NullReferenceException("doorArea");
    	}

    	if (animationObject == null)
    	{
    		throw new System.NullReferenceException("animationObject");
    	}
    	if (doorOpen == null)
    	{
    		throw new System.NullReferenceException("doorOpen");
    	}
    	if (doorClose == null)
    	{
    		throw new System.NullReferenceException("doorClose");
    	}
    	
    	if (notificationPosition == null)
    	{
    		throw new System.NullReferenceException("notificationPosition");
    	}
    	
    	if (doorSoundSource == null)
		{
			doorSoundSource = this.transform;
		}
		DoorSoundSourcePosition = new Vector3Transform(doorSoundSource);
		
		// One SoundInfo is built here and reused for every door change, so all door sounds come
		// from DoorSoundSourcePosition.
		DoorSoundInfo = new SoundInfo(doorSound, true);
		DoorSoundInfo.Position = DoorSoundSourcePosition;
	
		AnimationUtils.AddAnimationClipWhenDifferentOrMissing(animationObject, doorOpen);
		AnimationUtils.AddAnimationClipWhenDifferentOrMissing(animationObject, doorClose);
		
		// The states are looked up by clip name after the clips have been added to
		// animationObject, so the indexer finds them.
		doorOpenAnim = animationObject[doorOpen.name];
		doorCloseAnim = animationObject[doorClose.name];
		
		doorController = new DoorControllerTriggerBased(doorArea, animationObject, doorOpenAnim, doorCloseAnim);
		// Every door state change is routed to the sound handler.
		doorController.CurrentDoorState.ValueChanged += DoorControllerState_ValueChanged;
	}
	
	private void DoorControllerState_ValueChanged(object sender, ValueChangedEventArgs<DoorControllerTriggerBased.DoorState> args)
	{
		// Door state changes make no sound until the structure is placed.
		if (Guardians.IsPlaced)
		{
			GameRoot.Instance.SoundManager.PlaySound(DoorSoundInfo);
		}
	}
	
	#endregion
	
	#region StructureGeneratorComponent
	
	protected override IStructure OnGenerateStructureData(GameObject gameObject, StructureOrientation orientation, IStructurePrebuildData prebuildData)
	{
		// The inside area and notification position are handed to the structure. The door and
		// sound set up in Start stay with this component.
		Guardians = new Guardians(gameObject, orientation, prebuildData, this.insideArea.transform, new Vector3Transform(notificationPosition));
		return Guardians;
	}
	
	#endregion
	
	#region Methods & Functions
	
	void FixedUpdate()
	{
		// Each physics step is forwarded to the door controller created in Start.
		doorController.FixedUpdate();
	}
	
	#endregion
}
