/*
 * A timed progress state whose Enabled flag also needs an optional boolean condition to be true.
 * Enabled is refreshed whenever that condition changes.
 */
using System;

public class ConditionalTimeBasedProgressState : TimeBasedProgressState
{
    private IValueObject<bool> enabledCondition;

    public ConditionalTimeBasedProgressState(float creationTime)
        : base(creationTime)
    {
    }

    public ConditionalTimeBasedProgressState(float creationTime, IValueObject<bool> condition)
        : this(creationTime)
    {
        EnabledCondition = condition;
    }

    public IValueObject<bool> EnabledCondition
    {
        get { return enabledCondition; }
        set
        {
            // Assigning the same object does nothing. Otherwise the handler moves from the old
            // condition to the new one, and Enabled is recomputed.
            if (enabledCondition == value)
                return;
            if (enabledCondition != null)
                enabledCondition.ValueChanged -= new EventHandler<ValueChangedEventArgs<bool>>(EnabledCondition_ValueChanged);
            enabledCondition = value;
            if (enabledCondition != null)
                enabledCondition.ValueChanged += new EventHandler<ValueChangedEventArgs<bool>>(EnabledCondition_ValueChanged);

            UpdateEnabled();
        }
    }

    protected override bool OnIsEnabled()
    {
        bool isEnabled = base.OnIsEnabled();
        // With no condition, enabled follows the base rule alone, which is not running.
        if (EnabledCondition == null)
            return isEnabled;
        return isEnabled && EnabledCondition.Value;
    }

    private void EnabledCondition_ValueChanged(object sender, ValueChangedEventArgs<bool> args)
    {
        UpdateEnabled();
    }
}
