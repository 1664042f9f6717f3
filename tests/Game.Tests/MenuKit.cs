using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Scene objects for the sound, options, menu and level tests, set as a level designer would set them.
/// </summary>
public static class MenuKit
{
    /// <summary>
    /// Registers a sound with a clip of the given length, as a RegisterSoundNameComponent in the scene does.
    /// </summary>
    public static void Sound(SoundName name, float length)
    {
        var register = new GameObject("Sound" + name).AddComponent<RegisterSoundNameComponent>();
        register.soundName = name;
        register.audioClip = AudioClip.Create(name.ToString(), (int)(length * 1000f), 1, 1000, false);
    }

    /// <summary>
    /// The sound objects now playing the sound.
    /// </summary>
    public static AudioSource[] Playing(SoundName name)
    {
        return UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(s => s.name.EndsWith("_" + name)).ToArray();
    }

    /// <summary>
    /// An object with a box collider under the mouse's reach, holding the component.
    /// </summary>
    public static T Clickable<T>(string name, Vector3 position) where T : Component
    {
        var target = new GameObject(name);
        target.transform.position = position;
        target.AddComponent<BoxCollider>();
        return target.AddComponent<T>();
    }

    /// <summary>
    /// The player's part: the mouse over the object, one left click, a frame for each.
    /// </summary>
    public static void Click(Component target)
    {
        Hover(target);
        EngineHost.SetMouseButton(0, true);
        EngineHost.Step(0.02f);
        EngineHost.SetMouseButton(0, false);
        EngineHost.Step(0.02f);
    }

    public static void Hover(Component target)
    {
        EngineHost.SetMousePosition(Camera.main.WorldToScreenPoint(target.transform.position));
        EngineHost.Step(0.02f);
    }
}
