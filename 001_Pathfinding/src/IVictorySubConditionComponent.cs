/*
 * Base for one objective that feeds a VictoryConditionComponent. It finds its parent, owns the
 * objective text, registers with the parent in Start and on each later OnEnable, and unregisters
 * in OnDisable. Subclasses hook OnAwake and OnStart and set VictoryConditionState. That setter may
 * switch on result objects and notifies the parent through ObjectiveStateChanged.
 */
using UnityEngine;

public class IVictorySubConditionComponent : MonoBehaviour, IObjective
{
	public VictoryConditionComponent parent;

	public GameObject activateOnVictory;
	public GameObject activateOnLost;

	public bool isObjectiveSecondary = false;
	public int priority;

	public bool dontActivateWhenVictoryResolved = true; // dependent on victory condition
	public bool isVisible = true;

	/// <summary>
	/// Unity calls OnEnable before Start on first activation; this flag stops that first OnEnable
	/// from registering, because Start registers once OnStart has run.
	/// </summary>
	bool enabledOnce;

	protected ObjectiveState victoryConditionState = ObjectiveState.Unresolved;
	protected ValueObject<string> text;

	public event System.EventHandler<ValueChangedEventArgs<ObjectiveState>> ObjectiveStateChanged;

	private void Awake()
	{
		OnAwake();
	}
	protected virtual void OnAwake()
	{
		// An explicitly assigned parent wins; otherwise the component must share its GameObject
		// with a VictoryConditionComponent, or Awake throws.
		if (parent == null)
		{
			parent = gameObject.GetComponent<VictoryConditionComponent>();
		}
		if (parent == null)
			throw new GameException("Not VictoryConditionComponent found on this object and 'parent' is Null");

		text = new ValueObject<string>(this, true);
	}
	void Start()
	{
		OnStart();
		enabledOnce = true;
		parent.AddSubCondition(this);
	}
	protected virtual void OnStart()
	{

	}
	private void OnEnable()
	{
		if (enabledOnce)
			parent.AddSubCondition(this);
	}
	private void OnDisable()
	{
		parent.RemoveSubCondition(this);
	}

	/// <summary>
	/// The parent files the objective as primary or secondary by this value when it is added, and
	/// removes it from the list chosen by the current value, so it must not change while
	/// registered.
	/// </summary>
	public bool IsObjectiveSecondary
	{
		get { return isObjectiveSecondary; }
		protected set { isObjectiveSecondary = value; }
	}
	public ObjectiveState VictoryConditionState
	{
		get { return victoryConditionState; }
		set
		{
			if (value == victoryConditionState)
				return;

			victoryConditionState = value;

			bool activate = true;
			// With the flag set, result objects stay off once the parent's overall state is
			// resolved; the event below is still raised either way.
			if (dontActivateWhenVictoryResolved)
				if (parent.VictoryConditionState != ObjectiveState.Unresolved)
					activate = false;

			if (activate)
			{
				// Result objects are only ever switched on here, never off.
				if (value == ObjectiveState.Victory && activateOnVictory != null) activateOnVictory.SetActive(true);
				if (value == ObjectiveState.Failed && activateOnLost != null) activateOnLost.SetActive(true);
			}

			if (ObjectiveStateChanged != null)
				ObjectiveStateChanged(this, new ValueChangedEventArgs<ObjectiveState>(value));
		}
	}
	public IValueObject<string> Text
	{
		get { return text; }
	}
}
