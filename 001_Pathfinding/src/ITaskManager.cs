/*
 * Collection of tasks that is advanced through Update and FixedUpdate.
 */
using UnityEngine;

public interface ITaskManager
{
    void Add(ITask task);
    bool Remove(ITask task);

    void Update(float dTime);
    void FixedUpdate(float fixedDTime);
}
