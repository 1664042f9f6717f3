/*
 * Counts placed structures built from a given prefab, optionally only those at or above a minimum
 * level, and wins once targetStructuresCount of them exist. The list starts empty in OnAwake and
 * is filled only from structure added, upgraded and removed messages, so structures placed before
 * OnStart subscribes are not counted. Each relevant message updates the list and reruns
 * UpdateState.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlaceStructuresVictorySubConditionComponent : IVictorySubConditionComponent
{
	public GameObject structurePrefab;
	public bool checkLevel;
	public int minLevel;
	public bool signalOnce;
	public int targetStructuresCount = 1;

	public string format = "Structures of type - {0} from {1} placed";
	public string formatKey = string.Empty;

	private List<IStructure> Structures { get; set; }

	protected sealed override void OnAwake()
	{
		base.OnAwake();
		Structures = new List<IStructure>();
	}

	protected sealed override void OnStart()
	{
		if (string.IsNullOrEmpty(formatKey) == false)
		{
			format = GameRoot.Instance.TextManager.GetText(formatKey);
		}

		base.OnStart();

		Messenger.AddListener<StructureAddedMessage>(MessangerMessage.StructureAdded, StructureAdded);
		Messenger.AddListener<StructureRemovedMessage>(MessangerMessage.StructureRemoved, StructureRemoved);
		Messenger.AddListener<StructureUpgradedMessage>(MessangerMessage.StructureUpgraded, StructureUpgraded);

		UpdateState();
	}

	private void StructureAdded(StructureAddedMessage message)
	{
		if (IsStructureCondition(message.Structure))
		{
			// The Contains check keeps the list free of duplicates when both the added and
			// upgraded messages report the same structure.
			if (Structures.Contains(message.Structure) == false)
			{
				Structures.Add(message.Structure);
			}
			UpdateState();
		}
	}

	private void StructureRemoved(StructureRemovedMessage message)
	{
		if (IsStructureCondition(message.Structure))
		{
			Structures.Remove(message.Structure);
			UpdateState();
		}
	}

	/// <summary>
	/// An upgrade can raise a structure to minLevel after it was placed below it, so the structure
	/// is added here if it is missing.
	/// </summary>
	private void StructureUpgraded(StructureUpgradedMessage message)
	{
		if (IsStructureCondition(message.Structure))
		{
			if(Structures.Contains(message.Structure) == false)
			{
				Structures.Add(message.Structure);
			}
			UpdateState();
		}
	}

	private void UpdateState()
	{
		if (signalOnce == true && VictoryConditionState != global::ObjectiveState.Unresolved)
		{
			return;
		}

		if (Structures.Count >= targetStructuresCount)
		{
			VictoryConditionState = ObjectiveState.Victory;
		}
		else
		{
			VictoryConditionState = ObjectiveState.Unresolved;
		}

		// The shown count is capped, so 4 placed against a target of 2 displays 2 from 2.
		int shownCount = Mathf.Min(targetStructuresCount, Structures.Count);
		text.SetByPassReadOnly(string.Format(format, shownCount, targetStructuresCount));
	}

	/// <summary>
	/// Matches by prefab reference equality; the level check applies only when checkLevel is set.
	/// </summary>
	private bool IsStructureCondition(IStructure structure)
	{
		if (structure.PrebuildData.Prefab == structurePrefab)
		{
			if (checkLevel)
			{
				return structure.Level >= minLevel;
			}

			return true;
		}
		
		return false;
	}
}
