/*
 * Set of conditions with an observable flag telling whether they are fulfilled.
 */
using UnityEngine;

public interface IPrerequisites
{
    IValueObject<bool> IsFulfilled { get; }
    ConsciousCollection<ICondition> Conditions { get; }
}
