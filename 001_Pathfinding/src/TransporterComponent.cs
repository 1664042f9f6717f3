/*
 * Hosts a Transporter on a game object. Awake validates the required clips and selection prefab,
 * registers the clips on the Animation component, builds the Transporter from their states and
 * subscribes to selection messages. Update advances the Transporter each frame. Start requires all
 * three sounds, starts the looping engine sound at the sound source, and prepares the takeoff and
 * landing sound infos for the play methods. Selection messages toggle a child marker, and the
 * Transporter's Destroyed event undoes the subscriptions and ends the engine sound.
 */
using System;
using UnityEngine;

public class TransporterComponent : MonoBehaviour
{
	public AnimationClip landing;
	public AnimationClip takeoff;
	public AnimationClip floating;
	public Transform soundSource;
	public SoundInfoData engineWorkSound;
	public SoundInfoData takeoffSound;
	public SoundInfoData landSound;

	public GameObject selectionPrefab;

	private ISoundData EngineWorkSoundData { get; set; }
	public Transporter Transporter { get; protected set; }
	
	private SoundInfo TakeoffSoundInfo { get; set; }
	private SoundInfo LandSoundInfo { get; set; }

	private IVector3 SoundSourcePosition { get; set; }
	public GameObject SelectionObject { get; set; }
	private IValueObject<bool> IsSelected { get; set; }
	private AnimationState TakeoffAnim { get; set; }
	private AnimationState LandingAnim { get; set; }
	private AnimationState FloatingAnim { get; set; }
	
	private void Awake()
	{
		if (soundSource == null)
		{
			// Without an explicit source, sounds follow this object's transform.
			soundSource = transform;
		}
		SoundSourcePosition = new Vector3Transform(soundSource);
		// Selection state lives in a value object, so the marker is created or destroyed from its
		// change event.
		IsSelected = new ValueObject<bool>(this, false);
		IsSelected.ValueChanged += IsSelected_Changed;

		// Reuses an existing Animation component or adds one.
		Animation anim = ObjectUtils.AddOrRetriveComponent<Animation>(gameObject);
		if (takeoff == null)
		{
			throw new NullReferenceException("takeoff");
		}

		if (landing == null)
		{
			throw new NullReferenceException("landing");
		}
		
		if (floating == null)
		{
			throw new NullReferenceException("floating");
		}
		
		if (selectionPrefab == null)
		{
			throw new NullReferenceException("selectionPrefab");
		}
		
		AnimationUtils.AddAnimationClipWhenDifferentOrMissing(anim, landing);
		AnimationUtils.AddAnimationClipWhenDifferentOrMissing(anim, takeoff);
		AnimationUtils.AddAnimationClipWhenDifferentOrMissing(anim, floating);
		// States are looked up by clip name after the clips are registered, so each name must
		// resolve to the clip just added.
		TakeoffAnim = anim[takeoff.name];
		LandingAnim = anim[landing.name];
		FloatingAnim = anim[floating.name];
		Transporter = new Transporter(
											this.gameObject, 
											anim, 
											TakeoffAnim, 
											LandingAnim, 
											FloatingAnim	
										);
		Transporter.Destroyed += Transporter_Destroyed;
		Messenger.AddListener<ValueChangedMessage<GameObject>>(MessangerMessage.SelectedObjectChanged, SelectedObject_Changed);
	}


	private void Start()
	{
		IVector3 pos = new Vector3Transform(soundSource);
		if (engineWorkSound.soundName == SoundName._none)
		{
			throw new GameException("engineWorkSound.soundName cannot be " + SoundName._none);
		}
		// The engine sound loops from Start onward, positioned at the sound source.
		SoundInfo engineInfo = new SoundInfo(engineWorkSound, false);
		engineInfo.Loop = true;
		engineInfo.Position = SoundSourcePosition;
		EngineWorkSoundData = GameRoot.Instance.SoundManager.PlaySound(engineInfo);

		if (takeoffSound.soundName == SoundName._none)
		{
			throw new GameException("takeoffSound.soundName cannot be " + SoundName._none);
		}
		// The takeoff and landing infos are built once and replayed by PlayTakeoffSound and
		// PlayLandingSound.
		TakeoffSoundInfo = new SoundInfo(takeoffSound, true);
		TakeoffSoundInfo.Position = SoundSourcePosition;

		if (landSound.soundName == SoundName._none)
		{
			throw new GameException("landSound.soundName cannot be " + SoundName._none);
		}
		LandSoundInfo = new SoundInfo(landSound, true);
		LandSoundInfo.Position = SoundSourcePosition;
	}

	/// <summary>
	/// Undoes Awake's subscriptions and ends the engine loop started in Start; it unsubscribes
	/// itself, so it runs only once.
	/// </summary>
	private void Transporter_Destroyed(object sender, EventArgs args)
	{
		Transporter.Destroyed -= Transporter_Destroyed;
		Messenger.RemoveListener<ValueChangedMessage<GameObject>>(MessangerMessage.SelectedObjectChanged, SelectedObject_Changed);

		EngineWorkSoundData.Destroy();
		EngineWorkSoundData = null;
	}

	private void Update()
	{
		Transporter.Update(Time.deltaTime);
	}

	private void SelectedObject_Changed(ValueChangedMessage<GameObject> message)
	{
		// True only when the newly selected object is this game object.
		IsSelected.Value = (message.Value == this.gameObject);
	}

	private void IsSelected_Changed(object sender, ValueChangedEventArgs<bool> args)
	{
		if (args.Value)
		{
			ShowSelectionIndication();
		}
		else
		{
			HideSelectionIndication();
		}
	}

	private void ShowSelectionIndication()
	{
		Transform t = gameObject.transform;
		// The marker is spawned at this object's pose and parented so it moves with it.
		SelectionObject = Instantiate(selectionPrefab, t.position, t.rotation) as GameObject;
		SelectionObject.transform.parent = t;
	}

	private void HideSelectionIndication()
	{
		ObjectUtils.Destroy(SelectionObject);
		SelectionObject = null;
	}

	public void PlayTakeoffSound()
	{
		GameRoot.Instance.SoundManager.PlaySound(TakeoffSoundInfo);
	}

	public void PlayLandingSound()
	{
		GameRoot.Instance.SoundManager.PlaySound(LandSoundInfo);
	}
}
