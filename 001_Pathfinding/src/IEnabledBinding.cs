/*
 * Binding exposing an enabled flag and an event when it changes.
 */
using System;
public interface IEnabledBinding
{
    event EventHandler<ValueChangedEventArgs<bool>> EnabledChanged;
    bool Enabled { get; }
}
