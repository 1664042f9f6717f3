using UnityEngine;

/// <summary>
/// Component base that yields a set of conditions; by default the set is empty, and subclasses
/// override OnGetConditions.
/// </summary>
public class IConditionsCollectionComponent : MonoBehaviour {

    public ICondition[] GetConditions() {
        return OnGetConditions();
    }

    protected virtual ICondition[] OnGetConditions() {
        return new ICondition[0];
    }
}
