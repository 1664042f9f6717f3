/*
 * Binding whose DoAction returns a bool, with an ActionTaken event for listeners.
 */
using System;
public interface IActionBinding
{
    event System.EventHandler<ActionBindingEventArgs> ActionTaken;
    bool DoAction();
}
