/*
 * Progress binding that also exposes current and maximum values, each with its own change event.
 */
using System;
public interface IDetailedProgressBinding : IProgressBinding
{
    event EventHandler<ValueChangedEventArgs<float>> CurrentValueChanged;
    event EventHandler<ValueChangedEventArgs<float>> MaxValueChanged;
    float CurrentValue { get; }
    float MaxValue { get; }
}
