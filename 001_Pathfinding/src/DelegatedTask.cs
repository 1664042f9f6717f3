/*
 * Wraps a pair of callbacks so that any per-frame and fixed-step logic can run as a task without a
 * dedicated class.
 */
using UnityEngine;

public class DelegatedTask : ITask {
    public delegate TaskResult TaskUpdateFunc(float dtime);
    public              DelegatedTask(TaskUpdateFunc taskUpdate, TaskUpdateFunc taskFixedUpdate) {
        TaskUpdate = taskUpdate;
        TaskFixedUpdate = taskFixedUpdate;
    }
    public  TaskUpdateFunc TaskUpdate { get; set; }
    public  TaskUpdateFunc TaskFixedUpdate { get; set; }
    /// <summary>
    /// When a callback is null, that step keeps returning Continue. A task with both callbacks null
    /// therefore never ends by itself.
    /// </summary>
    public  TaskResult     Update(float dTime) {
        if(TaskUpdate == null)
            return TaskResult.Continue;
        return TaskUpdate(dTime);
    }
    public  TaskResult     FixedUpdate(float fixedDTime) {
        if(TaskFixedUpdate == null)
            return TaskResult.Continue;
        return TaskFixedUpdate(fixedDTime);
    }
}
