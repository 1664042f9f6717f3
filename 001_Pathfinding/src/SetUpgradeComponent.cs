/*
 * On Start, sets the IsUpgraded flag of the upgrade named by upgradeName to isUpgraded, which
 * defaults to true.
 */
using UnityEngine;

/// <summary>
/// <para>Component setting an upgrade state</para>
/// </summary>
public class SetUpgradeComponent : MonoBehaviour
{
    public TechnologyName upgradeName;
    public bool isUpgraded = true;

    #region MonoBehaviour

	private void Start ()
    {
        GameRoot.Instance.UpgradesManager.GetUpgrade(this.upgradeName).IsUpgraded = this.isUpgraded;
	}
    #endregion
}
