/*
 * Bindable visibility flag with a change event.
 */
using System;

public interface IVisibleBinding
{
    event EventHandler<ValueChangedEventArgs<bool>> VisibleChanged;
    bool Visible { get; }
}
