using UnityEngine;

/// <summary>
/// Base class that lets a condition be attached as a component; subclasses supply IsFulfilled.
/// </summary>
public abstract class IConditionComponent : MonoBehaviour, ICondition {
    #region ICondition implementation

    public abstract IValueObject<bool> IsFulfilled {
        get;
    }

    #endregion
}
