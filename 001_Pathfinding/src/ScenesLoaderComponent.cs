/*
 * Additively loads each named scene in array order, either in Awake or in Start depending on
 * sceneLoadMethod. Any other value of that setting loads nothing here.
 */
using UnityEngine;


public class ScenesLoaderComponent : MonoBehaviour
{
    public SceneLoadMethod sceneLoadMethod;
    public string[] scenesToAdd;
    
    public void Awake()
    {
        if(sceneLoadMethod == SceneLoadMethod.Awake)
        {
            AddScenes();
        }
    }
    
    public void Start()
    {
        if(sceneLoadMethod == SceneLoadMethod.Start)
        {
            AddScenes();
        }
    }
    
    private void AddScenes()
    {
        for(int i = 0; i < scenesToAdd.Length; ++i)
        {
            AddScene(scenesToAdd[i]);
        }
    }
    
    private void AddScene(string sceneName)
    {
        // Additive loading keeps the objects of the current scene alive.
        Application.LoadLevelAdditive(sceneName);
    }
}
