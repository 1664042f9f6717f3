/*
 * Combines the registered objectives into one overall state and one formatted objectives text.
 * AddSubCondition and RemoveSubCondition subscribe to an objective's text and state events, keep
 * the primary and secondary lists sorted by descending priority, and clear initialized. The next
 * LateUpdate with a nonzero deltaTime then rebuilds the text and recomputes the state. After that,
 * each text or state change from an objective redoes that work at once. Result objects are
 * switched on by the GameEnded message, not by this component's own state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class VictoryConditionComponent : MonoBehaviour, IObjective 
{
	public GameObject activateOnVictory;
	public GameObject activateOnLost;
	
	public string objectiveNotCompletedFormat = "{0}\n\n";
	public string objectiveCompletedFormat = "<color=blue>{0}</color>\n\n";
	public string objectiveFailedFormat = "<color=red>{0}</color>\n\n";
	public string primaryObjectivesLabel = "<color=#560286>MAIN OBJECTIVES:</color>\n\n";
	public string primaryObjectivesLabelKey = string.Empty;
	public string secondaryObjectivesLabel = "<color=#006b9a>SECONDARY OBJECTIVES:</color>\n\n";
	public string secondaryObjectivesLabelKey = string.Empty;
	public int emptyLinesAfterPrimaryObjectives = 4;
	
	/// <summary>
	/// False until the first unpaused LateUpdate after the last add or remove; the text and state
	/// updates do nothing while it is false.
	/// </summary>
	private bool initialized;
	
	private ObjectiveState victoryConditionState = ObjectiveState.Unresolved;
	private ValueObject<string> text;

	public event System.EventHandler<ValueChangedEventArgs<ObjectiveState>> ObjectiveStateChanged;

	List<IVictorySubConditionComponent> PrimaryObjectives
	{
		get;
		set;
	}
	List<IVictorySubConditionComponent> SecondaryObjectives
	{
		get;
		set;
	}

	void Awake()
	{
		text = new ValueObject<string>(this, true);		

		PrimaryObjectives = new List<IVictorySubConditionComponent>();
		SecondaryObjectives = new List<IVictorySubConditionComponent>();

		IsObjectiveSecondary = false;
	}
	void Start()
	{
		// Label keys, when set, replace the inline labels with text from the text manager before
		// any text is built.
		if (!string.IsNullOrEmpty(primaryObjectivesLabelKey))
			primaryObjectivesLabel = GameRoot.Instance.TextManager.GetText(primaryObjectivesLabelKey);
		if (!string.IsNullOrEmpty(secondaryObjectivesLabelKey))
			secondaryObjectivesLabel = GameRoot.Instance.TextManager.GetText(secondaryObjectivesLabelKey);
		// Publishes this component as the victory condition through the victory conditions
		// manager.
		GameRoot.Instance.VictoryConditionsManager.VictoryCondition.Value = this;
		Messenger.AddListener<GameEndedMessage>(MessangerMessage.GameEnded, Messenger_GameEnded);
	}
	void LateUpdate()
	{
		// A zero deltaTime, as when the game is paused, delays initialization until time runs
		// again.
		if (Time.deltaTime == 0)
			return;
		
		if (initialized)
			return;
		
		Initialize();
	}
	void Initialize()
	{
		initialized = true;
		UpdateVictoryConditionsObjectivesText();

		UpdateVictoryState();
	}
	#region Messenger Events
	private void Messenger_GameEnded(GameEndedMessage message)
	{
		if (message.VictoryConditionState == ObjectiveState.Victory)
			if (activateOnVictory != null) activateOnVictory.SetActive(true);

		if (message.VictoryConditionState == ObjectiveState.Failed)
			if (activateOnLost != null) activateOnLost.SetActive(true);
	}
	#endregion
	#region SubCondition Events
	private void SubCondition_TextChanged(object sender, ValueChangedEventArgs<string> args)
	{
		UpdateVictoryConditionsObjectivesText();
	}
	/// <summary>
	/// State is recomputed before the text, so the parent's result is current when listeners see
	/// the new text.
	/// </summary>
	private void SubCondition_VictoryConditionStateChanged(object sender, ValueChangedEventArgs<ObjectiveState> args)
	{
		UpdateVictoryState();
		UpdateVictoryConditionsObjectivesText();
	}
	#endregion
	/// <summary>
	/// Any failed primary makes the whole condition Failed, and all primaries at Victory make it
	/// Victory. Any other mix leaves the current state as it is, so it never goes back to
	/// Unresolved here. For example, [Victory, Unresolved] changes nothing and [Victory, Failed]
	/// gives Failed. An empty primary list also leaves the state untouched.
	/// </summary>
	private void UpdateVictoryState()
	{
		if (!initialized)
			return;
		if (PrimaryObjectives == null || PrimaryObjectives.Count == 0)
			return;

		bool victory = PrimaryObjectives.Count > 0;
		bool lost = false;
		foreach (IVictorySubConditionComponent objective in PrimaryObjectives)
		{
			// Entries whose flag now reads secondary are ignored even though they sit in the
			// primary list.
			if (objective.IsObjectiveSecondary)
				continue;

			if (objective.VictoryConditionState != ObjectiveState.Victory)
				victory = false;

			if (objective.VictoryConditionState == ObjectiveState.Failed)
				lost = true;
		}

		if (lost)
		{
			VictoryConditionState = ObjectiveState.Failed;
			return;
		}

		if (victory)
		{
			VictoryConditionState = ObjectiveState.Victory;
			return;
		}
	}
	/// <summary>
	/// Builds the text in this order: the primary label, each visible primary formatted by its
	/// state, emptyLinesAfterPrimaryObjectives newlines, then the secondary label and each visible
	/// secondary. A section with no visible objective is left out entirely. With defaults and one
	/// visible primary "Kill 5" at Victory, it yields the primary label, then
	/// "&lt;color=blue&gt;Kill 5&lt;/color&gt;" followed by two newlines, then four more newlines.
	/// </summary>
	private void UpdateVictoryConditionsObjectivesText()
	{
		if (!initialized)
			return;

		string condition = string.Empty;

		bool anyPrimaryVisible = false;
		foreach (IVictorySubConditionComponent objective in PrimaryObjectives)
			if (objective.isVisible) { anyPrimaryVisible = true; break; }

		if (anyPrimaryVisible == true)
		{
			// Labels go through string.Format with an empty argument, so a {0} in a label turns
			// into nothing.
			condition += string.Format(primaryObjectivesLabel, string.Empty);

			foreach (IVictorySubConditionComponent objective in PrimaryObjectives)
			{
				if (!objective.isVisible)
					continue;

				string format = string.Empty;

				// A state other than these three leaves format empty, and formatting an empty
				// string adds nothing for that objective.
				if (objective.VictoryConditionState == ObjectiveState.Unresolved)
					format = objectiveNotCompletedFormat;
				
				if (objective.VictoryConditionState == ObjectiveState.Victory)
					format = objectiveCompletedFormat;

				if (objective.VictoryConditionState == ObjectiveState.Failed)
					format = objectiveFailedFormat;

				condition += string.Format(format, objective.Text.Value);
			}

			for (int i = 0; i < emptyLinesAfterPrimaryObjectives; i++)
				condition += "\n";
		}


		bool anySecondaryVisible = false;
		foreach (IVictorySubConditionComponent objective in SecondaryObjectives)
		{
			if (!objective.isVisible)
				continue;

			if (objective.isVisible)
			{
				anySecondaryVisible = true;
				break;
			}
		}

		if (anySecondaryVisible == true)
		{
			condition += string.Format(secondaryObjectivesLabel, string.Empty);

			foreach (IVictorySubConditionComponent objective in SecondaryObjectives)
			{
				if (!objective.isVisible)
					continue;

				string format = string.Empty;
				
				if (objective.VictoryConditionState == ObjectiveState.Unresolved)
					format = objectiveNotCompletedFormat;
				
				if (objective.VictoryConditionState == ObjectiveState.Victory)
					format = objectiveCompletedFormat;
				
				if (objective.VictoryConditionState == ObjectiveState.Failed)
					format = objectiveFailedFormat;
				
				condition += string.Format(format, objective.Text.Value);
			}
		}


		text.SetByPassReadOnly(condition);
	}
	public void AddSubCondition(IVictorySubConditionComponent subCondition)
	{
		if (subCondition == null)
			throw new ArgumentNullException("subCondition");

		// These subscriptions are what make later text or state changes of the objective update
		// this component's output.
		subCondition.Text.ValueChanged += SubCondition_TextChanged;
		subCondition.ObjectiveStateChanged += SubCondition_VictoryConditionStateChanged;

		if (subCondition.IsObjectiveSecondary)
			SecondaryObjectives.Add(subCondition);
		else
			PrimaryObjectives.Add(subCondition);

		// Comparing y to x puts high priority first: priorities 1, 5, 3 become 5, 3, 1. List.Sort
		// is not stable, so objectives with equal priority may swap places.
		SortObjectivesByPriorityDescending();

		// Deferring to the next LateUpdate means objectives added in the same frame are all
		// counted in one rebuild.
		initialized = false;
	}
	public void RemoveSubCondition(IVictorySubConditionComponent subCondition)
	{
		if (subCondition == null)
			throw new ArgumentNullException("subCondition");
		
		subCondition.Text.ValueChanged -= SubCondition_TextChanged;
		subCondition.ObjectiveStateChanged -= SubCondition_VictoryConditionStateChanged;

		if (subCondition.IsObjectiveSecondary)
			SecondaryObjectives.Remove(subCondition);
		else
			PrimaryObjectives.Remove(subCondition);

		SortObjectivesByPriorityDescending();

		// As in AddSubCondition, the next running LateUpdate rebuilds the text and state; a level
		// being torn down never gets there, so its remaining goals are not judged alone.
		initialized = false;
	}
	void SortObjectivesByPriorityDescending()
	{
		PrimaryObjectives.Sort((x, y) => Comparer<int>.Default.Compare(y.priority, x.priority));
		SecondaryObjectives.Sort((x, y) => Comparer<int>.Default.Compare(y.priority, x.priority));
	}

	public bool IsObjectiveSecondary
	{
		get;
		protected set;
	}
	public ObjectiveState VictoryConditionState
	{
		get { return victoryConditionState; }
		set
		{
			// Equal values return early, so ObjectiveStateChanged is raised only on an actual
			// change.
			if (value == victoryConditionState)
				return;

			victoryConditionState = value;

			if (ObjectiveStateChanged != null)
				ObjectiveStateChanged(this, new ValueChangedEventArgs<ObjectiveState>(value));
		}
	}
	public IValueObject<string> Text
	{
		get { return text; }
	}
}
