/*
 * Runs a list of tasks. Each task is stepped once per frame and once per fixed step, and is
 * dropped the moment either call returns End.
 */
using System.Collections.Generic;

public class TaskManager : ITaskManager {
    private     List<ITask>     tasksList    = new List<ITask>();
    public      void            Add(ITask task) {
        tasksList.Add(task);
    }
    public		bool			Remove(ITask task) {
        return tasksList.Remove(task);
    }
    public      void            Update(float dTime) {
        // Iterating backwards keeps RemoveAt from skipping the next task. A task added during the
        // loop is appended past the current index, so it first runs on the next pass.
        for(int i = tasksList.Count - 1; i >= 0; i--) {
            if(tasksList[i].Update(dTime) == TaskResult.End) {
                tasksList.RemoveAt(i);
            }
        }
    }
    public      void            FixedUpdate(float fixedDTime) {
        for(int i = tasksList.Count - 1; i >= 0; i--) {
            if(tasksList[i].FixedUpdate(fixedDTime) == TaskResult.End) {
                tasksList.RemoveAt(i);
            }
        }
    }
}
