/*
 * Shows a building under construction as a ghost whose animation is scrubbed by Progress. Awake
 * enables the construction clip at speed zero, and each Progress change sets that clip's
 * normalized time. A value of 1 or more switches to the fade-out clip and plays the finished
 * sound. Update destroys the object once the fade-out reaches its end. Start starts an optional
 * looping construction sound, which OnDestroy stops.
 */
using UnityEngine;


public class ConstructionGhostComponent : MonoBehaviour {

	public AnimationClip constructionState;
	public AnimationClip constructionFadeOut;
	public Transform soundSource;
	public SoundInfoData constructionSoundInfoData;
	public SoundInfoData constructionFinishedSoundInfoData;

	private AnimationState ConstructionStateAnim
	{
		get;
		set;
	}

	private AnimationState ConstructionFadeOutAnim
	{
		get;
		set;
	}
	
	private IVector3 SoundSourcePosition
	{
		get;
		set;
	}
	
	private ISoundData ConstructionSoundData
	{
		get;
		set;
	}
	
	/// <summary>
	/// Expected in the range 0 to 1. For example, 0.4 sets the construction clip to 40% of its
	/// length, and 1 or more triggers completion.
	/// </summary>
	public IValueObject<float> Progress
	{
		get;
		set;
	}
	
	private void Awake()
	{
		if (soundSource == null)
			soundSource = transform;
		
		SoundSourcePosition = new Vector3Transform(soundSource);

		Progress = new ValueObject<float>(this, false);
		Progress.ValueChanged += Progress_ValueChanged;

		if (constructionState == null) throw new System.NullReferenceException("constructionState");
		if (constructionFadeOut == null) throw new System.NullReferenceException("constructionFadeOut");
		
		Animation animation = gameObject.SafeGetComponent<Animation>();
		
		AnimationUtils.AddAnimationClipWhenDifferentOrMissing(animation, constructionState);
		AnimationUtils.AddAnimationClipWhenDifferentOrMissing(animation, constructionFadeOut);

		ConstructionStateAnim = animation[constructionState.name];
		ConstructionFadeOutAnim = animation[constructionFadeOut.name];

		ConstructionStateAnim.enabled = true;
		ConstructionStateAnim.weight = 1.0f;
		// With speed 0 the clip never advances by itself; only Progress_ValueChanged moves it
		// through normalizedTime.
		ConstructionStateAnim.speed = 0f;

		// Stays disabled until progress reaches 1, so its normalizedTime stays below 1 and Update
		// does not destroy the ghost early.
		ConstructionFadeOutAnim.enabled = false;
		ConstructionFadeOutAnim.weight = 1.0f;
	}
	
	private void Start()
	{
		// SoundName._none turns off the looping construction sound. OnDestroy stops the sound if it
		// was started.
		if(constructionSoundInfoData.soundName != SoundName._none)
		{
			SoundInfo constructionSoundInfo = new SoundInfo(constructionSoundInfoData, false);
			constructionSoundInfo.Loop = true;
			constructionSoundInfo.Position = SoundSourcePosition;
			
			ConstructionSoundData = GameRoot.Instance.SoundManager.PlaySound(constructionSoundInfo);
		}
	}

	private void OnDestroy()
	{
		if(ConstructionSoundData != null)
			ConstructionSoundData.Destroy();
	}

	void Progress_ValueChanged (object sender, ValueChangedEventArgs<float> args)
	{
		// Completion hands off from the scrubbed construction clip to the fade-out, which then
		// plays at its own speed.
		if (args.Value >= 1.0f)
		{
			ConstructionFadeOutAnim.enabled = true;
			ConstructionStateAnim.enabled = false;
			
			PlayConstructionFinishedSound();
		}

		// After completion the construction state is disabled, so later progress values no longer
		// move it.
		if(ConstructionStateAnim.enabled)
			ConstructionStateAnim.normalizedTime = args.Value;
	}

	private void Update()
	{
		// Becomes true only after the fade-out has been enabled and has played through once.
		if(ConstructionFadeOutAnim.normalizedTime>=1.0f)
		{
			ObjectUtils.Destroy(gameObject);
		}
	}

	private void PlayConstructionFinishedSound()
	{
		if(constructionFinishedSoundInfoData.soundName != SoundName._none)
		{
			SoundInfo constructionFinishedSoundInfo = new SoundInfo(constructionFinishedSoundInfoData, true);
			constructionFinishedSoundInfo.Position = SoundSourcePosition;
			GameRoot.Instance.SoundManager.PlaySound(constructionFinishedSoundInfo);
		}
	}
}
