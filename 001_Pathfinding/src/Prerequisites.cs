/*
 * Tracks whether a set of conditions all hold: IsFulfilled is the AND of every condition's
 * IsFulfilled value. It is recomputed whenever a condition is added, removed or changes its own
 * value. Adding a condition subscribes to its ValueChanged event and removing it unsubscribes, so
 * only conditions in the collection affect the result.
 */
using System;
using System.Collections.Generic;

public class Prerequisites : IPrerequisites
{
    private ValueObject<bool> isFullfilled;

    public Prerequisites()
    {
        isFullfilled = new ValueObject<bool>(this, true);
        Conditions = new ConsciousCollection<ICondition>();
        Conditions.CollectionChanged +=
            new EventHandler<CollectionChangedEventArgs<ICondition>>(Conditions_CollectionChanged);
    }

    public Prerequisites(ICondition[] conditions)
        : this()
    {
        // Starts as fulfilled; conditions added after this() already have the CollectionChanged
        // handler attached.
        isFullfilled.SetByPassReadOnly(true);

        if (conditions == null)
        {
            return;
        }

        foreach (ICondition condition in conditions)
        {
            Conditions.Add(condition);
        }
    }

    public IValueObject<bool> IsFulfilled
    {
        get
        {
            return isFullfilled;
        }
    }

    public ConsciousCollection<ICondition> Conditions { get; protected set; }

    /// <summary>
    /// The conditions that are costs, in their order; empty when there are none.
    /// </summary>
    public ICost[] FindCosts()
    {
        var costs = new List<ICost>();
        foreach (ICondition condition in Conditions)
        {
            ICost cost = condition as ICost;
            if (cost != null)
            {
                costs.Add(cost);
            }
        }

        return costs.ToArray();
    }

    private void Conditions_CollectionChanged(
        object sender,
        CollectionChangedEventArgs<ICondition> args)
    {
        switch (args.CollectionChangeType)
        {
            case CollectionChangeType.Added:
                args.Item.IsFulfilled.ValueChanged +=
                    new EventHandler<ValueChangedEventArgs<bool>>(Condition_ValueChanged);
                break;

            case CollectionChangeType.Removed:
                // A new delegate instance still unsubscribes, since delegates compare by target
                // and method.
                args.Item.IsFulfilled.ValueChanged -=
                    new EventHandler<ValueChangedEventArgs<bool>>(Condition_ValueChanged);
                break;
        }

        UpdateState();
    }

    private void Condition_ValueChanged(
        object sender,
        ValueChangedEventArgs<bool> args)
    {
        UpdateState();
    }

    private void UpdateState()
    {
        // Starts true, so an empty collection counts as fulfilled; one false makes it false, e.g.
        // true, false, true gives false.
        bool state = true;

        foreach (ICondition condition in Conditions)
        {
            state &= condition.IsFulfilled.Value;
        }

        isFullfilled.SetByPassReadOnly(state);
    }
}
