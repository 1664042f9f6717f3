/*
 * Reports, as an observable boolean and a display text, whether a technology upgrade is done, or
 * not done when reversed. The constructor looks up the upgrade once from the upgrades manager. It
 * then recomputes only when an UpgradeCompleted message carries that same upgrade object.
 */
using System;
using UnityEngine;

public class UpgradeTechCondition : ICondition, IConditionText
{
    [Serializable]
    public class UpgradeCondition
    {
        public UpgradeCondition()
        {

        }

        public TechnologyName upgradeName;
        public bool reversed = false;
    }

    private ValueObject<bool> isFulfilled;
    public UpgradeTechCondition(UpgradeCondition upgradeCondition)
    {
        ShowCondition = true;

        if (upgradeCondition == null)
        {
            throw new System.ArgumentNullException("upgradeCondition");
        }
        this.Condition = upgradeCondition;

        this.isFulfilled = new ValueObject<bool>(this, true);

        Messenger.AddListener<UpgradeCompletedMessage>(MessangerMessage.UpgradeCompleted, OnUpgradeCompleted);

        var upgradeMan = GameRoot.Instance.UpgradesManager;
        Upgrade = upgradeMan.GetUpgrade(this.Condition.upgradeName);
        UpdateTechnologyAvailability();
    }

    public IValueObject<bool> IsFulfilled { get { return this.isFulfilled; } }

    public UpgradeTimeBasedProgressState Upgrade { get; set; }

    public UpgradeCondition Condition { get; set; }

    private void OnUpgradeCompleted(UpgradeCompletedMessage message)
    {
        if (Upgrade == message.Upgrade)
        {
            UpdateTechnologyAvailability();
        }
    }

    private void UpdateTechnologyAvailability()
    {
        isFulfilled.SetByPassReadOnly(IsConditionFulfilled());
    }

    private bool IsConditionFulfilled()
    {
        // Equivalent to upgraded XOR reversed. Upgraded and not reversed gives true, upgraded and
        // reversed gives false, and neither upgraded nor reversed gives false.
        bool upgraded = Upgrade.IsUpgraded;
        if (Condition.reversed)
        {
            if (upgraded)
            {
                return false;
            }
        }
        else
        {
            if (!upgraded)
            {
                return false;
            }
        }
        return true;
    }

    public bool ShowCondition { get; set; }

    public string GetText()
    {
        // A reversed condition reads as No followed by the name. When no translation exists, the
        // enum name from upgradeName.ToString() is used.
        string resultText = Condition.reversed ? "No " : string.Empty;
        string techName;
        if (!GameRoot.Instance.TechnologyNameTranslator.TryGetTranslation(this.Condition.upgradeName, out techName))
        {
            techName = this.Condition.upgradeName.ToString();
        }
        resultText += techName;
        return resultText;
    }
}
