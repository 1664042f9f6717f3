/*
 * Turns a collider off as soon as the task is constructed and turns it back on after the given
 * time, counted on the fixed physics step.
 */
using System;
using UnityEngine;

public class DisableColliderTask : ITask {
    public      DisableColliderTask(Collider collider, float time) {
        if(collider == null) {
            throw new ArgumentNullException("collider");
        }
        Collider = collider;
        Time = time;
        // The collider is disabled right away, not on the first step, so it is off even before the
        // task manager first runs the task.
        Collider.enabled = false;
    }
    private Collider Collider        { get; set; }
    private float    Time            { get; set; }
    public  TaskResult      Update(float dTime) {
        return TaskResult.Continue;
    }
    public  TaskResult      FixedUpdate(float fixedDTime) {
        // Unity's == reports a destroyed collider as null. A collider destroyed while waiting ends
        // the task without being re-enabled.
        if(Collider == null) {
            return TaskResult.End;
        }
        Time -= fixedDTime;
        if(Time <= 0) {
            Collider.enabled = true;
            return TaskResult.End;
        }
        return TaskResult.Continue;
    }
}
