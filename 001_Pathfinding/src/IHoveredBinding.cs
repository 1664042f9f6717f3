/*
 * Settable hovered flag with a HoveredChanged event.
 */
using System;
public interface IHoveredBinding
{
    event EventHandler<ValueChangedEventArgs<bool>> HoveredChanged;
    bool Hovered { get; set; }
}
