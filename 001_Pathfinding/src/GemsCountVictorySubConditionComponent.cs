/*
 * Watches the gem storage amount and wins once it reaches targetGems. The state is evaluated once
 * in OnStart and again on every change event of the stored amount, and the text shows the capped
 * amount against the target.
 */
using System.Linq;
using UnityEngine;

public class GemsCountVictorySubConditionComponent : IVictorySubConditionComponent
{
	public int targetGems = 100;
	public bool signalOnce;

	public string format = "Gether Gems - {0} from {1} collected";
	public string formatKey = string.Empty;

	protected sealed override void OnStart()
	{
		if (string.IsNullOrEmpty(formatKey) == false)
		{
			format = GameRoot.Instance.TextManager.GetText(formatKey);
		}

		base.OnStart();

		UpdateState();

		GameRoot.Instance.ResourcesManager.GemsStorageManager.CurrentAmmount.ValueChanged +=
			GemsAmmount_ValueChanged;
	}

	private void GemsAmmount_ValueChanged(object sender, ValueChangedEventArgs<int> args)
	{
		UpdateState();
	}

	private void UpdateState()
	{
		// With signalOnce, a reached victory holds even if gems are later spent.
		if (signalOnce == true && VictoryConditionState != global::ObjectiveState.Unresolved)
		{
			return;
		}
		
		var gemsCount = GameRoot.Instance.ResourcesManager.GemsStorageManager.CurrentAmmount.Value;
		// The shown amount is capped: 130 gems against a target of 100 displays 100 from 100 and
		// still wins.
		gemsCount = Mathf.Min(gemsCount, targetGems);
		text.SetByPassReadOnly(string.Format(format, gemsCount, targetGems));
		if (gemsCount >= targetGems)
		{
			VictoryConditionState = ObjectiveState.Victory;
		}
		else
		{
			VictoryConditionState = ObjectiveState.Unresolved;
		}
	}
}
