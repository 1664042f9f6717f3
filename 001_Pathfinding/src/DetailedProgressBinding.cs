using System;


/// <summary>
/// An implementation of IDetailedProgressBinding interface that holds information about current value and maximum value.
/// Can be bound to a UI element such as a progress bar.
/// </summary>
public class DetailedProgressBinding : IDetailedProgressBinding
{
    /// <summary>
    /// Invoked when the current value has changed.
    /// </summary>
    public event EventHandler<ValueChangedEventArgs<float>> CurrentValueChanged;

    /// <summary>
    /// Invoked when the maximum value has changed.
    /// </summary>
    public event EventHandler<ValueChangedEventArgs<float>> MaxValueChanged;

    /// <summary>
    /// Invoked when the progress has changed.
    /// </summary>
    public event EventHandler<ValueChangedEventArgs<float>> ProgressChanged;

    /// <summary>
    /// Create a new DetailedProgressBinding with the specified current value and maximum value.
    /// </summary>
    public DetailedProgressBinding(float currentVal, float maxVal)
    {
        // The check uses exact comparison with 0, so a very small non-zero max is accepted. A
        // negative max is also allowed.
        if (maxVal == 0) throw new ArgumentException("maxVal must be != than 0");
        
        this.maxValue = maxVal;
        this.currentValue = currentVal;
        this.progress = CalculateProgress(currentValue, maxValue);
    }

    /// <summary>
    /// The current value.
    /// Changing it will also change progress value.
    /// </summary>
    public float CurrentValue
    {
        get
        {
            return currentValue;
        }

        set
        {
            // Assigning the same value raises no events.
            if (currentValue == value)
            {
                return;
            }
            currentValue = value;
            // Progress is recalculated before any events fire, so handlers see consistent values.
            // For example, 30 with a max of 60 gives 0.5.
            this.progress = CalculateProgress(currentValue, maxValue);

            if (CurrentValueChanged != null)
            {
                CurrentValueChanged(this, new ValueChangedEventArgs<float>(currentValue));
            }
            if (ProgressChanged != null)
            {
                ProgressChanged(this, new ValueChangedEventArgs<float>(this.progress));
            }
        }
    }
    private float currentValue = 1;

    /// <summary>
    /// The maximum value.
    /// Changing it will also change progress value.
    /// </summary>
    public float MaxValue
    {
        get
        {
            return maxValue;
        }

        set
        {
            if (maxValue == value)
            {
                return;
            }
            // The field is assigned before the zero check, so the exception leaves maxValue at 0
            // and progress stale. Later reads of Progress are then invalid.
            maxValue = value;

            if (this.MaxValue == 0)
            {
                throw new ArgumentException("MaxValue must be != than 0");
            }

            this.progress = CalculateProgress(currentValue, maxValue);

            if (MaxValueChanged != null)
            {
                MaxValueChanged(this, new ValueChangedEventArgs<float>(this.maxValue));
            }
            
            if (this.ProgressChanged != null)
            {
                ProgressChanged(this, new ValueChangedEventArgs<float>(this.progress));
            }
        }
    }
    private float maxValue = 1;

    /// <summary>
    /// The progress value.
    /// Changing it will also change current value.
    /// </summary>
    public float Progress
    {
        get
        {
            return progress;
        }

        set
        {
            if (progress == value)
            {
                return;
            }
            
            // Progress has no setter of its own: it sets CurrentValue to maxValue * value, which
            // recalculates progress and raises both events. For example, with max 60 and 0.25,
            // CurrentValue becomes 15.
            CurrentValue = maxValue * value;
        }
    }
    private float progress = 1;

    private float CalculateProgress(float value, float maxValue)
    {
        // Not clamped, so a current value above the max gives a progress above 1, and a negative
        // value gives a negative progress.
        return value/maxValue;
    }
}
