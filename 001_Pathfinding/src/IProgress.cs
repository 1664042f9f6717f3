/*
 * Progress value with a change event for observers.
 */
using UnityEngine;
using System;

public interface IProgress
{
    event EventHandler<ValueChangedEventArgs<float>> ProgressValueChanged;
    float ProgressValue { get; }
}
