using System;


/// <summary>
/// Action binding event arguments.
/// Passed when the action has been taken.
/// </summary>
public class ActionBindingEventArgs : EventArgs
{
    /// <summary>
    /// Creates new ActionBindingEventArgs object.
    /// </summary>
    public ActionBindingEventArgs()
    {
    }
}
