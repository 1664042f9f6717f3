/*
 * Holds one sound's settings as data that Unity can serialize and edit in the Inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class SoundInfoData {
    public      SoundName           soundName;
    public      SoundPriority       soundPriority;
    public      float               baseVolume = 1;
    public      bool                isMusic;
    public      bool                ignorePause;
    public      bool                ignoreTimeScale;
    public      AudioSourceType     audioSourceType;
    /// <summary>
    /// A negative radius, the default, makes the sound manager treat the source as always in view.
    /// </summary>
    public      float               SoundGeneratorRadius = -1;
}
