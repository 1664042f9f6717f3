/*
 * Bindable upgraded flag with a change event.
 */
using UnityEngine;
using System;

public interface IUpgradedBinding
{
    event EventHandler<ValueChangedEventArgs<bool>> UpgradedChanged;
    bool Upgraded { get; }
}
