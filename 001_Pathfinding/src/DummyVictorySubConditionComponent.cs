/*
 * Reports a fixed objective state, chosen in the inspector, set once on awake.
 */
using UnityEngine;

public class DummyVictorySubConditionComponent : IVictorySubConditionComponent
{
	public ObjectiveState objectiveState;

	protected sealed override void OnAwake()
	{
		base.OnAwake();

		VictoryConditionState = objectiveState;
	}
}
