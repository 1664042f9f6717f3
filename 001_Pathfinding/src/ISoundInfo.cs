/*
 * Settings for a sound to play: clip name, looping, auto-destroy, generator radius, priority, base
 * volume, music flag, pause and time-scale handling, source type and position.
 */
using UnityEngine;

public interface ISoundInfo
{ 
    SoundName SoundName { get; }
    bool Loop { get; }
    bool AutoDestroy { get; }

    float SoundGeneratorRadius { get; set;}
    SoundPriority SoundPriority { get; }

    float BaseVolume { get; }
    bool IsMusic { get; }

    bool IgnorePause { get; }
    bool IgnoreTimeScale { get; }

    AudioSourceType AudioSourceType { get; }

    IVector3 Position { get;}

}
