/*
 * Spreads a total growth amount over a duration, calling the target's Growth each frame with that
 * frame's share. It stops early if a target that implements IDestroyed is destroyed.
 */
using System;

public class GrowthOverTimeTask : ITask {
    public      GrowthOverTimeTask(IGrowthSpellTarget target, float strength, float time) {
        if(target == null){
            throw new ArgumentNullException("target");
        }
        this.Target = target;
        this.Time = time;
        // For example, strength 6 over time 3 gives a rate of 2 per second.
        this.GrowthPerSecond = strength / time;
        // A single data object is created here and reused on every frame. Only its GrowthStrength
        // is overwritten before each call.
        this.GrowthSpellData = new GrowthSpellData(new float[1]);
    }
    public IGrowthSpellTarget    Target              { get; protected set;    }
    public float                 Time                { get; protected set;    }
    public float                 GrowthPerSecond     { get; protected set;    }
    private GrowthSpellData         GrowthSpellData     { get; set;              }
    public  TaskResult              Update(float dTime) {
        IDestroyed destroyible = Target as IDestroyed;
        if(destroyible != null && destroyible.IsDestroyed) {
            return TaskResult.End;
        }
        // As with the degeneration task, the frame that brings Time to zero or below ends the task
        // without applying growth.
        Time -= dTime;
        if(Time <= 0) {
            return TaskResult.End;
        }
        // Each call receives rate times frame time. With a rate of 2 and a 0.25 s frame, this is
        // 0.5.
        this.GrowthSpellData.GrowthStrength = GrowthPerSecond * dTime;
        Target.Growth(GrowthSpellData);
        return TaskResult.Continue;
    }
    public  TaskResult              FixedUpdate(float fixedDTime) {
        return TaskResult.Continue;
    }
}
