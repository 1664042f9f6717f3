/*
 * Upgrade button that takes its prerequisites and GUI model from the game managers by upgrade
 * name. It pays the upgrade's costs through the inherited auto-pay behavior.
 */
using System;

/// <summary>
/// Upgrade button orders menu item
/// </summary>
public class UpgradeButtonOrdersMenuItem : AutoPayButtonOrdersMenuItem
{
    #region Constructors and destructors

	public UpgradeButtonOrdersMenuItem(System.Enum guiModelName, TechnologyName upgradeName) : 
        base(guiModelName, 
        GameRoot.Instance.TechnologyPrerequisitesManager.GetPrerequisites(upgradeName),
        GameRoot.Instance.UpgradesManager.GetUpgrade(upgradeName).GetGUIModel())
    {
    }
    #endregion
}
