/*
 * Sets up a house structure's visuals and links them to the House model that governs its rooms.
 * Awake checks the required references and prepares three kinds of animation state: a frozen base
 * pose, additive per-room clips, and an additive door clip driven by a trigger-based door
 * controller. Awake also builds the door sound. When the structure is generated, a House is built
 * with the configured rates and notification positions, and this component subscribes to its room
 * events. Occupying a room plays that room's clip forward and seats a character prefab in the
 * matching socket, and releasing plays it back and empties the socket. Awake must run before
 * generation, because the room count given to House is the length of roomStateAnims.
 */
using System;
using UnityEngine;

public class HouseStructureGeneratorComponent : StructureGeneratorComponent
{
	public Animation animationObject;
	public Transform insideArea;
	public Transform doorArea;
	public AnimationClip baseState;
	public AnimationClip doorState;
	public AnimationClip[] roomStates;

	/// <summary>
	/// Maps a character type to the prefab shown seated when a character of that type occupies a
	/// room; Awake throws if any prefab is unset.
	/// </summary>
	[Serializable]
	public class SittingCharacter
	{
		public CharacterType characterType;
		public GameObject sittingCharacterPrefab;
	}

	public SittingCharacter[] sittingCharacters;
	public Transform[] sittingSockets;

	/// <summary>
	/// Converted, in array order, into the sitting notification positions handed to House.
	/// </summary>
	public Transform[] sittiongSocketsNotificationTransform;
	public Transform notificationTransform;
	public Transform doorSoundSource;


	public SoundInfoData doorSound;

	AnimationState baseStateAnim;
	AnimationState doorStateAnim;
	AnimationState[] roomStateAnims;
	DoorControllerTriggerBased doorController;

	public float staminaReplenishRate = 10;
	public float healthReplenishRate = 10;
	public float replenishNotificationInterval = 1; 

	IVector3 DoorSoundSourcePosition { get; set; }
	public SoundInfo DoorSoundInfo { get; protected set; }
	House House { get; set; }

	void Awake()
	{
		if (insideArea == null)
			throw new NullReferenceException("insideArea");

		if (notificationTransform == null)
			throw new NullReferenceException("notificationTransform");

		if (animationObject == null)
			throw new NullReferenceException("animationObject");
		if (baseState == null)
			throw new NullReferenceException("baseState");
		if (doorState == null)
			throw new NullReferenceException("doorState");
		// Falls back to this object's own transform so the door sound always has a position to
		// follow.
		if(doorSoundSource == null)
			doorSoundSource = transform;
		
		DoorSoundSourcePosition = new Vector3Transform(doorSoundSource);

		foreach (var sittingCharacter in sittingCharacters)
		{
			if (sittingCharacter.sittingCharacterPrefab == null)
				throw new NullReferenceException("sittingCharacter.sittingCharacterPrefab");
		}

		// The base clip is held at time 0 with zero speed and full weight, acting as a static pose
		// that the additive room and door clips layer onto.
		AnimationUtils.AddAnimationClipWhenDifferentOrMissing(animationObject, baseState);
		this.baseStateAnim = animationObject[baseState.name];
		baseStateAnim.normalizedSpeed = 0;
		baseStateAnim.normalizedTime = 0;
		baseStateAnim.weight = 1;
		baseStateAnim.enabled = true;

		// Each room clip starts frozen at time 0; the room event handlers only change its speed,
		// which moves it towards open or closed.
		roomStateAnims = new AnimationState[roomStates.Length];
		for (int i = 0; i < roomStates.Length; i++)
		{
			AnimationUtils.AddAnimationClipWhenDifferentOrMissing(animationObject, roomStates[i]);
			roomStateAnims[i] = animationObject[roomStates[i].name];
			roomStateAnims[i].blendMode = AnimationBlendMode.Additive;
			roomStateAnims[i].wrapMode = WrapMode.PingPong;
			roomStateAnims[i].normalizedSpeed = 0;
			roomStateAnims[i].normalizedTime = 0;
			roomStateAnims[i].enabled = true;
			roomStateAnims[i].weight = 1;
		}

		AnimationUtils.AddAnimationClipWhenDifferentOrMissing(animationObject, doorState);
		this.doorStateAnim = animationObject[doorState.name];
		doorStateAnim.blendMode = AnimationBlendMode.Additive;
		doorStateAnim.wrapMode = WrapMode.PingPong;
      
		// The controller drives doorStateAnim, and each change of its door state is routed to
		// CurrentDoorState_ValueChanged.
		doorController = new DoorControllerTriggerBased(doorArea.gameObject, animationObject, doorStateAnim);
		doorController.CurrentDoorState.ValueChanged += CurrentDoorState_ValueChanged;

		// A door sound name is mandatory; _none is rejected with a GameException.
		if(doorSound.soundName == SoundName._none)
			throw new GameException("doorSound.soundName cannot be " + SoundName._none);

		DoorSoundInfo = new SoundInfo(doorSound, true);
		DoorSoundInfo.Position = DoorSoundSourcePosition;
	}

	/// <summary>
	/// The House is stored because the door handler reads IsPlaced from it; the room count passed
	/// is roomStateAnims.Length, which Awake fills.
	/// </summary>
	protected override IStructure OnGenerateStructureData(GameObject gameObject, StructureOrientation orientation, IStructurePrebuildData prebuildData)
	{
		IVector3 houseNotificationPosition = new Vector3Transform(notificationTransform);
		IVector3[] sittingNotificationPositions = sittiongSocketsNotificationTransform.Convert(x => (IVector3)new Vector3Transform(x));

		House = new House(gameObject, orientation, prebuildData, insideArea, staminaReplenishRate, healthReplenishRate, houseNotificationPosition, roomStateAnims.Length, sittingNotificationPositions, replenishNotificationInterval);

		House.RoomOccupied += House_RoomOccupied;
		House.RoomReleased += House_RoomReleased;
		
		return House;
	}

	void CurrentDoorState_ValueChanged(object sender, ValueChangedEventArgs<DoorControllerTriggerBased.DoorState> args)
	{
		// Door changes make no sound until the House reports that it is placed.
		if (House.IsPlaced)
		{
			GameRoot.Instance.SoundManager.PlaySound(DoorSoundInfo);
		}
	}

	void House_RoomOccupied(object sender, RoomEventArgs args)
	{
		// Room indices without an animation are ignored entirely, so no seated character is placed
		// for them either.
		if (args.RoomIndex >= roomStateAnims.Length)
			return;

		// Clamping pulls the accumulated time back into 0..1 before the direction changes, so the
		// reverse run starts at most one clip length away; normalizedTime then moves by 3 per
		// second, so it goes from 1 to 0 in about a third of a second.
		roomStateAnims[args.RoomIndex].normalizedTime = Mathf.Clamp01(roomStateAnims[args.RoomIndex].normalizedTime);
		roomStateAnims[args.RoomIndex].normalizedSpeed = 3;

		SetSittingSocket(args.RoomIndex, args.Character.CharacterType);
	}
	void House_RoomReleased(object sender, RoomEventArgs args)
	{
		if (args.RoomIndex >= roomStateAnims.Length)
			return;

		roomStateAnims[args.RoomIndex].normalizedTime = Mathf.Clamp01(roomStateAnims[args.RoomIndex].normalizedTime);
		roomStateAnims[args.RoomIndex].normalizedSpeed = -3;

		ClearSittingSocket(args.RoomIndex);
	}

	void FixedUpdate()
	{
		doorController.FixedUpdate();
	}

	/// <summary>
	/// Clears the socket first so that repeated occupation never stacks characters. It uses the
	/// prefab of the first entry whose type matches, and does nothing if no type matches or the
	/// index has no socket.
	/// </summary>
	void SetSittingSocket(int index, CharacterType characterType)
	{
		ClearSittingSocket(index);
		GameObject characterPrefab = null;
		for (int i = 0; i < sittingCharacters.Length; i++)
		{
			if (sittingCharacters[i].characterType == characterType)
			{
				characterPrefab = sittingCharacters[i].sittingCharacterPrefab;
				break;
			}
		}

		if (characterPrefab != null && sittingSockets.Length > index)
		{
			Transform socket = sittingSockets[index];
			GameObject character = Instantiate(characterPrefab, socket.position, socket.rotation) as GameObject;
			// Parenting to the socket is what lets ClearSittingSocket remove the character by
			// destroying the socket's children.
			character.transform.parent = socket;
		}
	}
	/// <summary>
	/// Destroys every child of the socket, not just the seated character; an index beyond the
	/// socket array is ignored.
	/// </summary>
	void ClearSittingSocket(int index)
	{
		if (sittingSockets.Length > index)
		{
			Transform socket = sittingSockets[index];
			ObjectUtils.DestroyChildren(socket);
		}
	}
}
