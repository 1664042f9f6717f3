/*
 * On the first request, builds one UpgradeTechCondition per configured entry and caches the
 * result. Edits to `upgradeConditions` after that call are ignored.
 */
using System;

public class UpgradesConditionComponent : IConditionsCollectionComponent {
	
	public UpgradeTechCondition.UpgradeCondition[] upgradeConditions;

    private UpgradeTechCondition[] Conditions { get; set; }

    #region IConditionsCollectionComponent implementation

    protected override ICondition[] OnGetConditions() {
        if(Conditions == null) {
            Conditions = upgradeConditions.Convert<UpgradeTechCondition.UpgradeCondition, UpgradeTechCondition>(x => {
                return new UpgradeTechCondition(x);
            });
        }
        return Conditions;
    }

    #endregion
}
