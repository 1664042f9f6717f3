/*
 * Holds a serializable set of sound variants and builds a playable sound description from one
 * picked at random.
 */
using System;
using UnityEngine;

[Serializable]
public class SoundInfoDataCollection {
    public SoundInfoData[] sounds;

    public ISoundInfo GetRandomSoundInfo(IVector3 soundSource, bool autoDestroy = true) {
        if (sounds == null || sounds.Length == 0) {
            return null;
        }
        // Unity's integer Random.Range excludes the upper bound, so any index from 0 to Length−1
        // can be picked.
        SoundInfoData soundInfoData = sounds[UnityEngine.Random.Range(0, sounds.Length)];
        return new SoundInfo(soundInfoData, autoDestroy) { Position = soundSource };        
    }
}
