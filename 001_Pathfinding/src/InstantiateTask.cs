/*
 * Creates an instance of a prefab at a stored position and rotation once a delay has passed,
 * counted on the fixed physics step, and then ends.
 */
using System;
using UnityEngine;

public class InstantiateTask : ITask {
    public      InstantiateTask(GameObject prefab, Vector3 position, Quaternion orientation, float timeToInstantiate) {
        Prefab = prefab;
        Position = position;
        Orientation = orientation;
        TimeToInstantiate = timeToInstantiate;
    }
    private GameObject  Prefab              { get; set; }
    private Vector3     Position            { get; set; }
    private Quaternion  Orientation         { get; set; }
    private float       TimeToInstantiate   { get; set; }
    public  TaskResult      Update(float dTime) {
        return TaskResult.Continue;
    }
    public  TaskResult      FixedUpdate(float fixedDTime) {
        // A delay of zero or less makes the object spawn on the first fixed step.
        TimeToInstantiate -= fixedDTime;
        if(TimeToInstantiate > 0) {
            return TaskResult.Continue;
        }
        UnityEngine.Object.Instantiate(Prefab, Position, Orientation);
        return TaskResult.End;
    }
}
