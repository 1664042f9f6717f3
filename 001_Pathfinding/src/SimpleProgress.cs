/*
 * Holds a float progress value and raises ProgressValueChanged with the new value only when an
 * assignment changes it.
 */
using System;

public class SimpleProgress : IProgress
{
    private float progressValue;

    public SimpleProgress()
    {
    }

    #region IProgress Members

    public event EventHandler<ValueChangedEventArgs<float>> ProgressValueChanged;

    public float ProgressValue
    {
        get { return progressValue; }
        set
        {
            // Floats are compared exactly, so assigning the same value raises nothing.
            if (progressValue == value)
                return;

            progressValue = value;
            if (ProgressValueChanged != null)
                ProgressValueChanged.Invoke(this, new ValueChangedEventArgs<float>(progressValue));
        }
    }
    #endregion
}
