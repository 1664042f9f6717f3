/*
 * In Awake, copies the level name held by LevelLoader into the linked LoadLevelComponent, which
 * must be assigned.
 */
using UnityEngine;


public class SetLevelToLoadFromLevelLoaderComponent : MonoBehaviour
{
    public LoadLevelComponent loadLevelComponent;
	
	void Awake()
    {
        if(loadLevelComponent == null)
        {
            throw new System.NullReferenceException("loadLevelComponent");
        }
        
        loadLevelComponent.levelName = LevelLoader.Level;
	}
}
