/*
 * Builds a BioLab structure and runs its door. Start checks the inspector references and registers
 * the open and close clips on animationObject. It then hands the clips and the door area to a
 * DoorControllerTriggerBased, which FixedUpdate advances on every physics step. Each door state
 * change plays the door sound at doorSoundSource. The sound plays only once the BioLab returned by
 * OnGenerateStructureData reports that it is placed.
 */
using UnityEngine;


public class BioLabStructureGeneratorComponent : StructureGeneratorComponent
{
	public Animation animationObject;
	public Transform spawnPoint;
	public GameObject doorArea;
	public AnimationClip doorOpen;
	public AnimationClip doorClose;
	public Transform notificationPosition;
	public SoundInfoData doorSound;
	public Transform doorSoundSource;
	/// <summary>
	/// Passed unchanged to the BioLab constructor when the structure is generated.
	/// </summary>
	public float electricityUsagePerCreationSecond = 1.0f;
	
	private AnimationState doorOpenAnim;
	private AnimationState doorCloseAnim;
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
	
	private BioLab BioLab
	{
		get;
		set;
	}
	
	private void Start()
	{
		if (spawnPoint==null)
			throw new System.NullReferenceException("spawnPoint");
		if (doorArea == null)
			throw new System.NullReferenceException("doorArea");
		if (animationObject == null)
			throw new System.NullReferenceException("animationObject");
		if (doorOpen == null)
			throw new System.NullReferenceException("doorOpen");
		if (doorClose == null)
			throw new System.NullReferenceException("doorClose");
		// Falls back to this object's transform, so the door sound always has a position source.
		if (doorSoundSource == null)
			doorSoundSource = transform;
		
		// The sound info takes its position from doorSoundSource, wrapped as an IVector3.
		DoorSoundSourcePosition = new Vector3Transform(doorSoundSource);
		DoorSoundInfo = new SoundInfo(doorSound, true);
		DoorSoundInfo.Position = DoorSoundSourcePosition;
			
		// Registers the clips first so the name lookups below find states; the Animation indexer
		// returns null for a name it does not hold.
		AnimationUtils.AddAnimationClipWhenDifferentOrMissing(animationObject,doorOpen);
		AnimationUtils.AddAnimationClipWhenDifferentOrMissing(animationObject,doorClose);
		
		doorOpenAnim = animationObject[doorOpen.name];
		doorCloseAnim = animationObject[doorClose.name];
		
		doorController = new DoorControllerTriggerBased(doorArea, animationObject, doorOpenAnim, doorCloseAnim);
		doorController.CurrentDoorState.ValueChanged += DoorControllerState_ValueChanged;
	}
	
	/// <summary>
	/// Runs on every state change, open or close alike, and ignores the new state's value.
	/// </summary>
	void DoorControllerState_ValueChanged(object sender, ValueChangedEventArgs<DoorControllerTriggerBased.DoorState> args)
	{
		if(BioLab.IsPlaced)
			GameRoot.Instance.SoundManager.PlaySound(DoorSoundInfo);
	}
	
	protected override IStructure OnGenerateStructureData(GameObject gameObject, StructureOrientation orientation, IStructurePrebuildData prebuildData)
	{
		// Kept in the BioLab property so the door handler can check IsPlaced.
		return BioLab = new BioLab(gameObject, orientation, prebuildData, 
			spawnPoint, electricityUsagePerCreationSecond, new Vector3Transform(notificationPosition));
	}
	
	private void FixedUpdate()
	{
		doorController.FixedUpdate();
	}

}
