/*
 * Sets target's shared material from the last obtained upgrade in upgradesAscendingList. Awake
 * stores the renderer's starting material. Start looks up each listed upgrade, subscribes to its
 * changes and applies the current choice, and OnDestroy unsubscribes.
 */
using UnityEngine;
using System.Collections.Generic;

public class UpgradeBasedRendererMaterialComponent : MonoBehaviour
{
    [System.Serializable]
    public class UpgradeMaterial
    {
        public TechnologyName technologyName;
        public Material material;
    }

    public Renderer target;

    /// <summary>
    /// Order matters: when several upgrades are obtained, the later entry in the list wins.
    /// </summary>
    public UpgradeMaterial[] upgradesAscendingList;

    /// <summary>
    /// This array has the same order and length as upgradesAscendingList, so one index selects both
    /// an upgrade and its material.
    /// </summary>
    private UpgradeTimeBasedProgressState[] Upgrades { get; set; }

    private Material DefaultMaterial { get; set; }
    
    #region Unity callbacks

    private void Awake()
    {
        if (target == null)
        {
            throw new System.NullReferenceException("target");
        }

        DefaultMaterial = target.sharedMaterial;
    }

    private void Start()
    {
        var upgradesObtained = new List<UpgradeTimeBasedProgressState>();

        var upgradeManager = GameRoot.Instance.UpgradesManager;
        foreach (var upgradeData in upgradesAscendingList)
        {
            var upgrade = upgradeManager.GetUpgrade(upgradeData.technologyName);

            upgradesObtained.Add(upgrade);
            upgrade.IsUpgradedChanged += Upgrade_IsUpgradedChanged;
        }

        Upgrades = upgradesObtained.ToArray();

        UpdateTarget();
    }

    private void OnDestroy()
    {
        // Upgrades is null when Start never ran, so there are no subscriptions to remove.
        if (Upgrades == null)
        {
            return;
        }

        foreach (var upgrade in Upgrades)
        {
            upgrade.IsUpgradedChanged -= Upgrade_IsUpgradedChanged;
        }
    }

    #endregion

    private void Upgrade_IsUpgradedChanged(object sender, ValueChangedEventArgs<bool> args)
    {
        UpdateTarget();
    }

    private void UpdateTarget()
    {
        // The scan runs from the end and stops at the first obtained upgrade. Example: with
        // entries 0 and 2 obtained, entry 2's material is used. If none is obtained, the material
        // is left as it is.
        for (int i = Upgrades.Length - 1; i >= 0; i--)
        {
            if (Upgrades[i].IsUpgraded)
            {
                target.sharedMaterial = upgradesAscendingList[i].material;
                break;
            }
        }
    }
}
