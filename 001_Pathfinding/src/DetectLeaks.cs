/*
 * Debug overlay drawn with immediate-mode GUI. When showFPS or showData is set it prints the fps
 * field. With showData it also counts every loaded object, texture, mesh, material, GameObject,
 * component and audio clip. Start copies updateInterval into timeleft.
 */
using UnityEngine;
using System;

public class DetectLeaks : MonoBehaviour 
{
    private bool showData = false;
    private bool showFPS = false;
    
    private float accum = 0.0f;
    private int frames = 0;
    
    private float timeleft = 0.0f;
    
    public float updateInterval = 0.5f;
    
    private int fps = 10;
    
    private void OnGUI () 
	{
        if(showFPS || showData) 
		{
            GUILayout.Label ("FPS " + fps);
        }
        
        if(!showData) 
		{
            return;
        }
        
        // Each FindObjectsOfType call scans all loaded objects of its type, and the seven scans
        // repeat on every OnGUI call while showData is set.
        UnityEngine.Object[] all = UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.Object));
        UnityEngine.Object[] textures = UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.Texture));
        UnityEngine.Object[] meshes = UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.Mesh));
        UnityEngine.Object[] materials = UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.Material));
        UnityEngine.Object[] gameObjects = UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.GameObject));
        UnityEngine.Object[] components = UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.Component));
        UnityEngine.Object[] audioClips = UnityEngine.Object.FindObjectsOfType(typeof(AudioClip));
        
        GUILayout.Label ("All " + all.Length);
        GUILayout.Label ("Textures " + textures.Length);
        GUILayout.Label ("Meshes " + meshes.Length);
        GUILayout.Label ("Materials " + materials.Length);
        GUILayout.Label ("GameObjects " + gameObjects.Length);
        GUILayout.Label ("Components " + components.Length);
        GUILayout.Label ("AudioClips " + audioClips.Length);
    }
    
    private void Start()
    {
        
        timeleft = updateInterval;
        
    }
}
