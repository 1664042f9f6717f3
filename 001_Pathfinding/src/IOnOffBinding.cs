/*
 * Observable on/off flag with a change event for UI binding.
 */
using UnityEngine;
using System;

public interface IOnOffBinding
{
    event EventHandler<ValueChangedEventArgs<bool>> IsOnChanged;
    bool IsOn { get; }
}
