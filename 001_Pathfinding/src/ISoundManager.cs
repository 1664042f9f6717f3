/*
 * Registers clips and plays sounds, with global pause and volume controls, and is updated per
 * frame.
 */
using UnityEngine;

public interface ISoundManager
{
    ISoundData PlaySound(ISoundInfo soundInfo);
    void RegisterSound(SoundName soundName, AudioClip audioClip);

    void Update(float dTime);

    bool IsPaused { get; set; }
    float Volume { get; set; }
    float MusicVolume { get; set; }
}
