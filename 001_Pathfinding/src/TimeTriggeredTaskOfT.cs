/*
 * Works like the plain timed trigger, but passes a value stored at construction to the action when
 * it fires.
 */
using System;

public class TimeTriggeredTask<T> : ITask {
    public      TimeTriggeredTask(float time, Action<T> action, T taskData) {
        if(action == null) {
            throw new ArgumentNullException("action");
        }
        this.Action = action;
        this.TaskData = taskData;
        this.Time = time;
    }
    public      Action<T>       Action      { get; set;     }
    private     T               TaskData    { get; set;     }
    public      float           Time        { get; set;     }
    public  TaskResult Update(float dTime) {
        Time -= dTime;
        // The action runs exactly once, on the first frame that brings Time to zero or below. The
        // stored TaskData is its argument.
        if(Time <= 0) {
            this.Action(TaskData);
            return TaskResult.End;
        }
        return TaskResult.Continue;
    }
    /// <summary>
    /// The fixed step never advances the countdown.
    /// </summary>
    public  TaskResult FixedUpdate(float fixedDTime) {
        return TaskResult.Continue;
    }
}
