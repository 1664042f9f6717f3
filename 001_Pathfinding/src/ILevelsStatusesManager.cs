/*
 * Per-level status looked up by name, set as completed or not, and reset, with a change event.
 */
using System;
public interface ILevelsStatusesManager
{
    event EventHandler LevelsStatusesChanged;

    LevelStatusData GetLevelStatusData(string levelName);
    void SetLevelStatusData(string levelName, bool isCompleted);
    void ResetLevelsStatuses();
}
