/*
 * Drives the animation, visuals and kill zone of an extractor structure. Start sets the knives
 * animation state to loop and finds the IExtractor on the nearest StructureComponent up the
 * hierarchy. It then keeps two GameObjectsActivation sets in step with that extractor's IsWorking
 * flag. Update uses SmoothSpeed to speed the knives up while working and slow them down otherwise.
 * While working with knives enabled, fruit in the trigger goes to ExtractFruit, and characters
 * outside the exception list take damage equal to their maximum health.
 */
using UnityEngine;


public class ExtractorComponent : MonoBehaviour
{
	public GameObject knivesCollider;
	public Animation knivesAnimation;
	public AnimationClip knivesAnimClip;
	/// <summary>
	/// Assigned in Start, either from knivesAnimClip or from whichever state is already enabled.
	/// </summary>
	public AnimationState knivesAnim;
	public bool knivesEnabled=true;
	public bool useCharactersExcetionList=true;
	public CharacterPredicatesCollection charactersExceptionList;

	public GameObjectsActivation activateOnWorking;
	public GameObjectsActivation deactivateOnWorking;

	private IExtractor extractor;

	private SmoothSpeed.UpdateMode CurrentSmoothSpeedUpdateMode{ get; set; }
	private SmoothSpeed SmoothSpeed { get; set; }

	private void Awake()
	{
		SmoothSpeed = new SmoothSpeed(new float[] { 1f }, 1f, new float[] { 1f }, 0f);

		TriggerEventsComponent triggerEventsComponent = knivesCollider.GetComponent<TriggerEventsComponent>();
		if (triggerEventsComponent == null)
			triggerEventsComponent = knivesCollider.AddComponent<TriggerEventsComponent>();

		triggerEventsComponent.TriggerStay += Knives_TriggerStay;
	}

	private void Start()
	{
		if (knivesAnimation != null)
		{
			if (knivesAnimClip != null)
			{
				AnimationUtils.AddAnimationClipWhenDifferentOrMissing(knivesAnimation, knivesAnimClip);
				knivesAnim = knivesAnimation[knivesAnimClip.name];
			}
			else
			{
				// Without a clip, the first enabled state is used. It may be null, in which case
				// Update leaves the speed alone.
				knivesAnim = GetCurrentPlayingAnimationState(knivesAnimation);
			}

			if(knivesAnim != null)
			{
				knivesAnim.wrapMode = WrapMode.Loop;
				knivesAnim.weight = 1.0f;
				knivesAnim.enabled = true;
			}
		}

		extractor = GetExtractor();
		extractor.IsWorkingChanged += Extractor_IsWorkingChanged;

		UpdateState();
	}
	
	private void Extractor_IsWorkingChanged(object sender, ValueChangedEventArgs<bool> e)
	{
		UpdateState();
	}

	private void UpdateState()
	{
		bool isWorking = extractor.IsWorking;

		activateOnWorking.SetActive(isWorking);
		deactivateOnWorking.SetActive(!isWorking);
	}

	private void Update()
	{
		float deltaTime = Time.deltaTime;
		// A zero delta, as when the game is paused, leaves the knives speed unchanged.
		if (deltaTime == 0)
			return;

		// Acceleration while working, deceleration otherwise; the result drives the knives
		// animation speed.
		SmoothSpeed.UpdateMode updateMode = extractor.IsWorking ? SmoothSpeed.UpdateMode.Acceleration : SmoothSpeed.UpdateMode.Deacceleration;
		SmoothSpeed.Update(deltaTime, updateMode);
		if (knivesAnim != null)
		{
			knivesAnim.speed = SmoothSpeed.CurrentSpeed;
		}
	}

	void Knives_TriggerStay (object sender, TriggerStayEventArgs args)
	{
		IExtractor extractor = GetExtractor();
		if (!extractor.IsWorking)
			return;

		if (!knivesEnabled)
			return;

		GameObject otherGameObject = args.Other.gameObject;

		CollectibleObjectComponent collectibleObjectComponent = otherGameObject.GetComponent<CollectibleObjectComponent>();
		if (collectibleObjectComponent != null)
		{
			IFruit fruit = collectibleObjectComponent.CollectibleObject as IFruit;
			if (fruit != null && !fruit.IsDestroyed)
				extractor.ExtractFruit(fruit);
		}

		// Checked independently of the fruit branch, so the same object can go through both.
		ICharacterComponent characterComponent = ObjectUtils.FindComponentUp<ICharacterComponent>(otherGameObject.transform);
		if(characterComponent != null)
		{
			ICharacter character = characterComponent.Character;
			
			// The exception list is consulted only when the flag is true; characters it matches
			// are spared.
			if(useCharactersExcetionList==true && charactersExceptionList.Result(character))
				return;

			IStatusAI statusAI = character.AgentAI as IStatusAI;
			if (statusAI != null)
			{
				// Damage equals maximum health, truncated to int.
				statusAI.SufferDamage((int)statusAI.HealthStatus.MaxHealth);
			}
		}
	}
	
	private IExtractor GetExtractor()
	{
		if(extractor != null)
			return extractor;
		
		StructureComponent structureComponent = ObjectUtils.FindComponentUp<StructureComponent>(transform);
		extractor = structureComponent.Structure as IExtractor;
		if(extractor == null)
			throw new GameException("Structure is not IExtractor or missing");
		return extractor;	
	}

	/// <summary>
	/// Returns the first enabled state in the Animation's iteration order, or null when none is
	/// enabled.
	/// </summary>
	public AnimationState GetCurrentPlayingAnimationState(Animation animation)
	{
		foreach (AnimationState animationState in animation)
		{
			if (animationState.enabled)
			{
				return animationState;
			}
		}
		return null;
	}
}
