/*
 * Binding exposing whether electricity is present, with a change event.
 */
using System;
public interface IElectricityPresenceBinding
{
    event System.EventHandler<ValueChangedEventArgs<bool>> IsPresentChanged;
    bool IsPresent { get; }
}
