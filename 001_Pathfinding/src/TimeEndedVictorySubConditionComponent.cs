/*
 * Runs a clock configured with a time and counting type, and resolves the objective once that
 * clock reports counting ended. OnStart builds a child object holding a ClockComponent that is
 * configured from this component's fields and shown on the clock GUI. Update then maps the clock's
 * ended flag to signalConditionAs or signalConditionUnresolvedAs each frame.
 */
using UnityEngine;

public class TimeEndedVictorySubConditionComponent : IVictorySubConditionComponent
{
	public int hours;
	public int minutes;
	public int seconds;
	public ClockComponent.CountType countingType;

	public bool signalOnce;

	public ObjectiveState signalConditionAs = ObjectiveState.Victory;
	public ObjectiveState signalConditionUnresolvedAs;

	public string format = "Survive: {0}";
	public string formatKey = string.Empty;

	private ClockComponent ClockComponent { get; set; }

	protected sealed override void OnStart()
	{
		if (string.IsNullOrEmpty(formatKey) == false)
		{
			format = GameRoot.Instance.TextManager.GetText(formatKey);
		}

		base.OnStart();

		// The object stays inactive while the clock is configured, so the clock's Awake and
		// OnEnable run only after its fields are set.
		GameObject clockComponentGameObject = new GameObject();
		clockComponentGameObject.SetActive(false);
		clockComponentGameObject.transform.parent = gameObject.transform;

		ClockComponent = clockComponentGameObject.AddComponent<ClockComponent>();
		ClockComponent.showOnGUI = true;
		ClockComponent.timeReceiverGUIModel = GameGUIModels.Clock;
		ClockComponent.countingType = countingType;
		ClockComponent.seconds = seconds;
		ClockComponent.minutes = minutes;
		ClockComponent.hours = hours;

		clockComponentGameObject.SetActive(true);

		// The text is set once here with the initial remaining time and is not refreshed later.
		text.SetByPassReadOnly(string.Format(format, ClockComponent.GetFormatedTimeLeft()));

		UpdateState();
	}

	private void Update()
	{
		UpdateState();
	}

	private void UpdateState()
	{
		// With signalOnce, any value other than Unresolved freezes the state, including
		// signalConditionUnresolvedAs when it is set to something else.
		if (signalOnce == true && VictoryConditionState != global::ObjectiveState.Unresolved)
		{
			return;
		}

		if (ClockComponent.CountingEnded)
		{
			VictoryConditionState = signalConditionAs;
		}
		else
		{
			VictoryConditionState = signalConditionUnresolvedAs;
		}
	}
}
