/*
 * After a delay counted in frame time, sets a collectible object's IsCollectible flag to a chosen
 * value. If the object is destroyed first, the task ends without touching the flag.
 */
using System;
using UnityEngine;

public class IsCollectibleTimedTask : ITask {
    public      IsCollectibleTimedTask(ICollectibleObject collectible, float time, bool isCollectibleValueToSet) {
        if(collectible == null) {
            throw new ArgumentNullException("collectible");
        }
        Collectible = collectible;
        IsCollectibleValueToSet = isCollectibleValueToSet;
        Time = time;
    }
    public ICollectibleObject Collectible               { get; protected set;   }
    public bool               IsCollectibleValueToSet   { get; protected set;   }
    public float              Time                      { get; protected set;   }
    public  TaskResult          Update(float dTime) {
        // The destroyed check comes before the countdown, so the flag is never written on a
        // destroyed object.
        if(Collectible.IsDestroyed) {
            return TaskResult.End;
        }
        Time -= dTime;
        if(Time <= 0) {
            // The flag is written only once, on the frame the time runs out. Until then it keeps
            // whatever value it had.
            Collectible.IsCollectible = IsCollectibleValueToSet;
            return TaskResult.End;
        }
        return TaskResult.Continue;
    }
    public  TaskResult          FixedUpdate(float fixedDTime) {
        return TaskResult.Continue;
    }
}
