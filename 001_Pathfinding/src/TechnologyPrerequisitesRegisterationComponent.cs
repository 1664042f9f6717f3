using UnityEngine;

/// <summary>
/// Registers the prerequisites of one technology and fills in its conditions. Awake registers the
/// object with an empty condition list, so it exists in the manager early. Start runs after every
/// Awake, so the condition components on this object are ready by then. Start adds every
/// IConditionComponent and every condition from each IConditionsCollectionComponent on the same
/// object. For upgrades it also appends a hidden UpgradeTechCondition with `reversed` set. It then
/// binds the upgrade's EnabledCondition to the prerequisites' combined IsFulfilled value.
/// </summary>
public class TechnologyPrerequisitesRegisterationComponent : MonoBehaviour {

    public TechnologyName technologyName;
    public bool isUpgrade;
    public TechnologyPrerequisites TechnologyPrerequisites {
        get;
        protected set;
    }

    #region MonoBehaviour implementation

    private void Awake() {
        TechnologyPrerequisites = new TechnologyPrerequisites(technologyName, new ICondition[0]);
        GameRoot.Instance.TechnologyPrerequisitesManager.Add(TechnologyPrerequisites);
    }

    private void Start() {
        
        IConditionComponent[] normalConditions = gameObject.GetComponents<IConditionComponent>();
        foreach(var normalCondition in normalConditions) {
            TechnologyPrerequisites.Conditions.Add(normalCondition);
        }
        
        IConditionsCollectionComponent[] conditionsCollections = gameObject.GetComponents<IConditionsCollectionComponent>();
        foreach(var conditionsCollection in conditionsCollections) {
            foreach(var condition in conditionsCollection.GetConditions()) {
                TechnologyPrerequisites.Conditions.Add(condition);
            }
        }
        
        if(isUpgrade) {
            var upgradeCondition = new UpgradeTechCondition(new UpgradeTechCondition.UpgradeCondition() {
                    upgradeName = technologyName,
                    reversed = true
                });
            // This condition is still evaluated, but is flagged not to be shown.
            upgradeCondition.ShowCondition = false;
            TechnologyPrerequisites.Conditions.Add(upgradeCondition);
            var upgradeState = GameRoot.Instance.UpgradesManager.GetUpgrade(technologyName);
            upgradeState.EnabledCondition = TechnologyPrerequisites.IsFulfilled;
        }
    }

    #endregion
}
