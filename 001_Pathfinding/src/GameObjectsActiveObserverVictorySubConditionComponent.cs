/*
 * Polls a set of scene objects every frame, counts how many are active in the hierarchy and how
 * many are not, and shows those counts. Victory needs every non-null observed object to be in the
 * wanted state, with at least one such object present; anything else is Unresolved.
 */
using UnityEngine;

public class GameObjectsActiveObserverVictorySubConditionComponent : IVictorySubConditionComponent
{
	public GameObject[] observedObjects;
	public bool signalOnActive = true;
	public bool signalOnce;

	public string format = "Active {0}  Deactive {1}   Available {2} Objects conditions resolved";
	public string formatKey = string.Empty;

	protected sealed override void OnStart()
	{
		if (string.IsNullOrEmpty(formatKey) == false)
			format = GameRoot.Instance.TextManager.GetText(formatKey);
		
		base.OnStart();

	}

	private void Update()
	{
		UpdateState();
	}

	private void UpdateState()
	{
		if (signalOnce == true && VictoryConditionState != global::ObjectiveState.Unresolved)
		{
			return;
		}

		

		int activeObjects = 0;
		int deactiveObjects = 0;
		// Null entries count as neither. Example: three entries, one null and two active, give
		// Active 2, Deactive 0, Available 2, which wins when signalOnActive is set.
		foreach (GameObject o in observedObjects)
		{
			if (o != null)
			{
				if (o.activeInHierarchy)
				{
					activeObjects++;
				}
				else
				{
					deactiveObjects++;
				}
			}
		}

		text.SetByPassReadOnly(string.Format(format, activeObjects, deactiveObjects, activeObjects+deactiveObjects));
		
		// signalOnActive picks the wanted state: all active when true, all inactive when false.
		if (signalOnActive && deactiveObjects == 0 && activeObjects>0)
		{
			VictoryConditionState = ObjectiveState.Victory;
		}
		else if(!signalOnActive && deactiveObjects >0 && activeObjects==0)
		{
			VictoryConditionState = ObjectiveState.Victory;
		}
		else
		{
			VictoryConditionState = ObjectiveState.Unresolved;
		}
	}
}
