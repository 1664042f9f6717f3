/*
 * Records the completion value for the named level in the levels statuses manager, either in Awake
 * or in Start depending on setTime. An empty or missing level name throws at that moment.
 */
using UnityEngine;


public class SetLevelCompletionStatusComponent : MonoBehaviour
{
    public string levelName;
    public bool completionValue;
    public SceneLoadMethod setTime = SceneLoadMethod.Start;
    
    void Awake()
    {
        if(setTime == SceneLoadMethod.Awake)
        {
            SetLevelStatus();
        }
    }
    
    void Start ()
    {
        if(setTime == SceneLoadMethod.Start)
        {
            SetLevelStatus();
        }
    }
    
    private void SetLevelStatus()
    {
        if(string.IsNullOrEmpty(levelName))
        {
            throw new System.ArgumentException("levelName cannot be null or empty");
        }
        
        GameRoot.Instance.LevelsStatusesManager.SetLevelStatusData(levelName, completionValue);
    }
}
