/*
 * Applies a fixed total amount of degeneration to a target in per-frame slices spread over a given
 * duration. It stops early once a target that also implements IDestroyed reports itself destroyed.
 */
using System;

public class DegenerateOverTimeTask : ITask {
    public      DegenerateOverTimeTask(IDegenerateTarget target, float strength, float time) {
        if(target == null){
            throw new ArgumentNullException("target");
        }
        this.Target = target;
        this.Time = time;
        // The rate is the total divided by the duration. For example, strength 10 over time 2
        // gives 5 per second.
        this.DegeneratePerSecond = strength / time;
    }
    public IDegenerateTarget Target               { get; protected set; }
    public float             Time                 { get; protected set; }
    public float             DegeneratePerSecond  { get; protected set; }
    /// <summary>
    /// Time is reduced before the slice is applied, and the frame that brings Time to zero or below
    /// applies nothing. With strength 10, time 2 and 0.5 s frames, three slices of 2.5 are applied
    /// (7.5 in total), and the fourth frame ends the task.
    /// </summary>
    public      TaskResult      Update(float dTime) {
        // Only targets that also implement IDestroyed can end the task early. Other targets run
        // until the time is used up.
        IDestroyed destroyible = Target as IDestroyed;
        if(destroyible != null && destroyible.IsDestroyed) {
            return TaskResult.End;
        }
        Time -= dTime;
        if(Time <= 0) {
            return TaskResult.End;
        }
        Target.Degenerate(DegeneratePerSecond * dTime);
        return TaskResult.Continue;
    }
    public      TaskResult      FixedUpdate(float fixedDTime) {
        return TaskResult.Continue;
    }
}
