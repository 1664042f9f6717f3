/*
 * Observable fulfilled flag, extended with display text and with costs that can be paid and
 * repaid.
 */
using UnityEngine;
public interface ICondition
{
    IValueObject<bool> IsFulfilled { get; }
}
public interface IConditionText : ICondition
{
    bool ShowCondition { get; }
    string GetText();
}
public interface ICost : ICondition
{
    void Pay();
    void Repay();
}
