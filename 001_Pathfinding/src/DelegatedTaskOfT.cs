/*
 * Works like the plain delegated task, but carries a data value and hands the task itself to each
 * callback. This lets the callback read TaskData or replace TaskUpdate and TaskFixedUpdate while
 * running.
 */
using UnityEngine;

public class DelegatedTask<T> : ITask {
    public delegate TaskResult TaskUpdateFunc(DelegatedTask<T> task, float dtime);
    public              DelegatedTask(TaskUpdateFunc taskUpdate, TaskUpdateFunc taskFixedUpdate, T taskData) {
        TaskUpdate = taskUpdate;
        TaskFixedUpdate = taskFixedUpdate;
        TaskData = taskData;
    }
    public  TaskUpdateFunc  TaskUpdate      { get; set; }
    public  TaskUpdateFunc  TaskFixedUpdate { get; set; }
    /// <summary>
    /// TaskData is fixed at construction. Only the task and its subclasses can replace it.
    /// </summary>
    public  T TaskData { get; protected set; }
    public  TaskResult      Update(float dTime) {
        if(TaskUpdate == null)
            return TaskResult.Continue;
        // The task passes itself in so the callback can reach its data and swap its own callbacks.
        return TaskUpdate(this, dTime);
    }
    public  TaskResult      FixedUpdate(float fixedDTime) {
        if(TaskFixedUpdate == null)
            return TaskResult.Continue;
        return TaskFixedUpdate(this, fixedDTime);
    }
}
