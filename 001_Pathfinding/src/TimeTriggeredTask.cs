/*
 * Runs an action once, after a delay counted in frame time, and then ends.
 */
using System;

public class TimeTriggeredTask : ITask {
    public      TimeTriggeredTask(float time, Action action) {
        if(action == null) {
            throw new ArgumentNullException("action");
        }
        this.Action = action;
        this.Time = time;
    }
    public Action   Action         { get; set; }
    /// <summary>
    /// Time is public, so it can be changed while the task waits to postpone or bring forward the
    /// action.
    /// </summary>
    public float    Time           { get; set; }
    public  TaskResult Update(float dTime) {
        Time -= dTime;
        // A delay of zero or less fires on the first Update.
        if(Time <= 0) {
            Action();
            return TaskResult.End;
        }
        return TaskResult.Continue;
    }
    public  TaskResult FixedUpdate(float fixedDTime) {
        return TaskResult.Continue;
    }
}
