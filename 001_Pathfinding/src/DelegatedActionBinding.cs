using System;


/// <summary>
/// Class implementing ActionBinding whose execution is given by raw delegate.
/// </summary>
public class DelegatedActionBinding : ActionBinding
{
    /// <summary>
    ///  Constructor that receives the delegate which will be used on executing of an action.
    /// </summary>
    /// <param name="doAction">The action which will be performed in the DoAction method.</param>
    /// <param name="actionCondition">The optional condition which will be checked every time the actions needs to be executed.</param>
    /// <param name="actionTakenEndedFunc">The optional method that will be invoked after the action has been taken.</param>
    public DelegatedActionBinding(Action doAction, Func<bool> actionCondition, Action actionTakenEndedFunc)
    {
        // Only doAction is required. A null condition means the action always runs, and a null end
        // callback is skipped.
        if (doAction == null) throw new ArgumentNullException("doAction");
        
        DoActionFunc = doAction;
        ActionConditionFunc = actionCondition;
        ActionTakenEndedFunc = actionTakenEndedFunc;
    }

    /// <summary>
    /// The action which will be performed in the DoAction method.
    /// </summary>
    public Action DoActionFunc
    {
        get;
        set;
    }

    /// <summary>
    /// The optional condition which will be checked every time the actions needs to be executed.
    /// </summary>
    public Func<bool> ActionConditionFunc
    {
        get;
        protected set;
    }

    /// <summary>
    /// The optional method that will be invoked after the action has been taken.
    /// </summary>
    public Action ActionTakenEndedFunc
    {
        get;
        set;
    }

    /// <summary>
    /// Called when someone attempts to make this action happen.
    /// Override to add additional logic that's executed when someone attempts to do the action.
    /// Might return false if the action is blocked or there is no action to take.
    /// </summary>
    /// <returns>True if successful, false otherwise.</returns>
    protected override bool OnDoAction()
    {
        // The condition is evaluated on every attempt, and DoActionFunc runs only when it passes.
        if (ActionConditionFunc == null || this.ActionConditionFunc())
        {
            this.DoActionFunc();
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// Called after the successful execution of an action, just after the ActionTaken event has been raised.
    /// </summary>
    protected override void OnActionTakenEnded()
    {
        // Because of the guard in DoAction, this runs only if ActionTaken had subscribers.
        base.OnActionTakenEnded();
        
        if (ActionTakenEndedFunc != null)
        {
            ActionTakenEndedFunc();
        }
    }
}
