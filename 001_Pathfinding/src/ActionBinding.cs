using System;

/// <summary>
/// A binding to any action that might take place (one time only).
/// </summary>
public class ActionBinding : IActionBinding
{
    /// <summary>
    /// Invoked when the action has been taken.
    /// </summary>
    public event EventHandler<ActionBindingEventArgs> ActionTaken;

    /// <summary>
    /// Attempt to take the action.
    /// </summary>
    /// <returns>True if successful, false otherwise.</returns>
    public bool DoAction()
    {
        // The subclass hook decides success. ActionTaken and OnActionTakenEnded run only when it
        // returns true.
        bool actionTaken = OnDoAction();
        
        // OnActionTakenEnded is skipped when nobody is subscribed to ActionTaken, even if the
        // action succeeded.
        if (actionTaken && ActionTaken != null)
        {
            ActionTaken(this, new ActionBindingEventArgs());
            OnActionTakenEnded();
        }
        
        return actionTaken;
    }
    
    /// <summary>
    /// Called when someone attempts to make this action happen.
    /// Override to add additional logic that should be invoked.
    /// Might return false if the action is blocked or if there's no action to take.
    /// </summary>
    /// <returns>True if successful, false otherwise.</returns>
    protected virtual bool OnDoAction()
    {
        // By default every attempt succeeds.
        return true;
    }

    /// <summary>
    /// Called after the successful execution of an action, just after the ActionTaken event has been raised.
    /// </summary>
    protected virtual void OnActionTakenEnded()
    {
    }
}
