/*
 * Keeps target active only while the upgrade named upgradeName is obtained. Start fetches the
 * upgrade, subscribes to its IsUpgradedChanged event and applies the current state. Every change
 * re-applies the state, and OnDestroy unsubscribes.
 */
using UnityEngine;

public class UpgradeBasedObjectsVisibilityComponent : MonoBehaviour
{
    #region Instance fields

    public TechnologyName upgradeName;

    public GameObject target;

    #endregion

    #region Properties

    private UpgradeTimeBasedProgressState Upgrade { get; set; }

    #endregion

    #region Unity callbacks

    private void Start()
    {
        if (target == null)
        {
            throw new System.NullReferenceException("target");
        }

        // Start throws before this line if target is missing, which leaves Upgrade null.
        Upgrade = GameRoot.Instance.UpgradesManager.GetUpgrade(upgradeName);
        Upgrade.IsUpgradedChanged += Upgrade_IsUpgradedChanged;

        UpdateTarget();
    }

    #endregion

    private void Upgrade_IsUpgradedChanged(object sender, ValueChangedEventArgs<bool> args)
    {
        UpdateTarget();
    }

    private void UpdateTarget()
    {
        if (target != null)
        {
            target.SetActive(Upgrade.IsUpgraded);
        }
    }

    #region Unity callbacks

    private void OnDestroy()
    {
        // Upgrade is null when Start threw or never ran, and in that case there is nothing to
        // unsubscribe.
        if (Upgrade != null)
        {
            Upgrade.IsUpgradedChanged -= Upgrade_IsUpgradedChanged;
        }
    }

    #endregion

}
