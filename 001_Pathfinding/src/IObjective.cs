/*
 * Game objective with an observable state, a secondary flag and bindable text.
 */
using UnityEngine;
using System;

public interface IObjective
{
    event EventHandler<ValueChangedEventArgs<ObjectiveState>> ObjectiveStateChanged;

    bool IsObjectiveSecondary { get; }
    ObjectiveState VictoryConditionState { get; }

    IValueObject<string> Text { get; }
}
