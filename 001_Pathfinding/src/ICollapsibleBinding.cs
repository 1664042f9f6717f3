/*
 * Binding exposing a collapsed flag and an event when it changes.
 */
using System;
public interface ICollapsibleBinding
{
    event EventHandler<ValueChangedEventArgs<bool>> CollapsedChanged;
    bool Collapsed { get; }
}
