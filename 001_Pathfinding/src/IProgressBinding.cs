/*
 * Bindable progress value that has an event for changes.
 */
using UnityEngine;
using System;

public interface IProgressBinding
{
    event EventHandler<ValueChangedEventArgs<float>> ProgressChanged;
    float Progress { get; }
}
