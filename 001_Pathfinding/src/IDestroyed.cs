/*
 * Destroyed flag and an event for listeners of destruction.
 */
using System;
public interface IDestroyed
{
    event EventHandler<EventArgs> Destroyed;
    bool IsDestroyed { get; }
}
