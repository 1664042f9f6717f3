/*
 * Wins once the upgrade for the chosen technology is marked as upgraded. The upgrade is looked up
 * in OnStart and its Completed event triggers a re-check. The first check in OnStart covers an
 * upgrade that finished before the start.
 */
using System;
using UnityEngine;

public class UpgradeCompletedVictorySubConditionComponent : IVictorySubConditionComponent
{
	public TechnologyName upgradeTechnologyName;
	public bool signalOnce;

	public string format = "Invent BioTree plant";
	public string formatKey = string.Empty;

	private UpgradeTimeBasedProgressState Upgrade { get; set; }

	protected sealed override void OnStart()
	{
		if (string.IsNullOrEmpty(formatKey) == false)
		{
			format = GameRoot.Instance.TextManager.GetText(formatKey);
		}

		base.OnStart();

		Upgrade = GameRoot.Instance.UpgradesManager.GetUpgrade(upgradeTechnologyName);

		Upgrade.Completed += Upgrade_Completed;

		UpdateState();
	}

	private void Upgrade_Completed(object sender, EventArgs args)
	{
		UpdateState();
	}

	private void UpdateState()
	{
		if (signalOnce == true && VictoryConditionState != global::ObjectiveState.Unresolved)
		{
			return;
		}

		text.SetByPassReadOnly(string.Format(format));
		// Without signalOnce, the state follows IsUpgraded on every check.
		VictoryConditionState = Upgrade.IsUpgraded ? ObjectiveState.Victory : ObjectiveState.Unresolved;
	}
}
