/*
 * Plays registered audio clips by creating AudioSource objects from prefabs, chosen per source
 * type, and manages them every frame. PlaySound starts each sound silent and at zero pitch. Update
 * then destroys finished auto-destroy sounds, mirrors positioned sounds around the listener
 * relative to the main camera, and fades them in or out depending on whether they are in the
 * camera frustum. It also sets each sound's pitch from the time scale. Clips must be registered
 * with RegisterSound, and AudioSourcePrefabs must hold an entry for the sound's source type,
 * before PlaySound is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : ISoundManager {
    /// <summary>
    /// This is the fade speed, as a multiple of the sound's maximum volume per second. At 3, a full
    /// fade takes about a third of a second.
    /// </summary>
    private     float                               soundVolumeChangeSpeed = 3f;
    public      SoundManager() {
        AudioSourcePrefabs = new Dictionary<AudioSourceType, GameObject>();
        IsPaused = false;
        ActiveSounds = new List<SoundData>();
        AudioClips = new Dictionary<SoundName, AudioClip>();
        // A dedicated listener object is created. Positioned sounds are later placed relative to
        // it, not at their world positions.
        GameObject audioListenerGO = new GameObject("_AudioListener");
        AudioListener = audioListenerGO.AddComponent<AudioListener>();
        Volume = 1;
        MusicVolume = 1;
    }
    public  Dictionary<AudioSourceType, GameObject> AudioSourcePrefabs { get; protected set; }
    private Dictionary<SoundName, AudioClip>        AudioClips        { get; set;         }
    private AudioListener                           AudioListener     { get; set;         }
    private List<SoundData>                         ActiveSounds      { get; set;         }
    /// <summary>
    /// Inside this class, AudioListener.pause resolves to Unity's static global pause flag, not to
    /// the listener property. It pauses every AudioSource that does not ignore listener pause.
    /// </summary>
    public  bool                                    IsPaused {
        get { return AudioListener.pause; }
        set { AudioListener.pause = value; }
    }
    public  float                                   Volume            { get; set; }
    public  float                                   MusicVolume       { get; set; }
    public  void                                    RegisterSound(SoundName soundName, AudioClip audioClip) {
        // The _none name is reserved, and registering a name twice throws. Each name therefore
        // maps to exactly one clip.
        if (soundName == SoundName._none) {
            throw new GameException("SoundName to register cannot be: " + soundName);
        }
        if (AudioClips.ContainsKey(soundName)) {
            throw new GameException("SoundName Already registered: " + soundName);
        }
        AudioClips.Add(soundName, audioClip);
    }
    public  ISoundData                              PlaySound(ISoundInfo soundInfo) {
        AudioClip audioClip;
        try {
            audioClip = AudioClips[soundInfo.SoundName];
        } catch (KeyNotFoundException) {
            throw new GameException("Sound not Registered " + soundInfo.SoundName);
        }
        var           audioSourcePrefab = GetAudioSourcePrefab(soundInfo);
        // GetAudioSourcePrefab already throws for a type with no entry. This check only catches a
        // type that was registered with a null prefab.
        if (audioSourcePrefab == null)
            throw new NullReferenceException("audioSourcePrefab");
        var           audioSourceGO     = UnityEngine.Object.Instantiate(audioSourcePrefab) as GameObject;
        audioSourceGO.name += "_" + soundInfo.SoundName;

        var           audioSource       = audioSourceGO.SafeGetComponent<AudioSource>();
        audioSource.clip                   = audioClip;
        audioSource.loop                   = soundInfo.Loop;
        
        // The sound starts silent and at pitch 0. Update sets the real volume and pitch, so a
        // sound stays inaudible until the next Update that finds a main camera.
        audioSource.volume                 = 0;
        audioSource.ignoreListenerPause    = soundInfo.IgnorePause;
        audioSource.pitch = 0f;
        
        var           soundData         = new SoundData(soundInfo, audioSource);
        ActiveSounds.Add(soundData);
        // Positioning happens before Play, so the first audible frame comes from the mapped
        // position, not the prefab's default.
        UpdateNewSoundPositionToListener(soundData);

        audioSource.Play();
        return soundData;
    }
    /// <summary>
    /// Places the sound relative to the listener, using the source's offset in the camera's local
    /// space, scaled by the zoom factor. With a field of view of 30 and a maxFov of 60, the factor
    /// is 0.5, so a source 10 units ahead of the camera is placed 5 units ahead of the listener.
    /// </summary>
    private void    UpdateNewSoundPositionToListener(SoundData soundData) {
        Camera currentCamera = GameRoot.Instance.CameraManager.MainCamera.Value;
        if ( currentCamera == null)
            return;

        RotationalCamera rotationalCamera = currentCamera.transform.FindComponentUp<RotationalCamera>();
        float zoomCoefficient = 1f;
        if (rotationalCamera != null) {
            zoomCoefficient = currentCamera.fieldOfView / rotationalCamera.maxFov;
        }

        Vector3 audioListenerPosition = AudioListener.transform.position;
        Plane[] cameraPlanes = GeometryUtility.CalculateFrustumPlanes(currentCamera);
        if (soundData.SoundInfo.Position != null && soundData.SoundInfo.Position.IsAvailable) {
            Vector3 diff = currentCamera.transform.InverseTransformPoint(soundData.SoundInfo.Position.Vector3);
            soundData.Transform.position = audioListenerPosition + diff * zoomCoefficient;

        }
    }
    public  void                                    Update(float dTime) {

        // The loop runs backwards over the list, and removal happens afterwards in one pass. While
        // the listener is paused, only IgnorePause sounds are destroyed, so paused sounds that
        // report not playing survive.
        for (int i = ActiveSounds.Count - 1; i >= 0; i--) {
            var soundInfo = ActiveSounds[i].SoundInfo;
            if (soundInfo.AutoDestroy == true && ActiveSounds[i].IsPlaying == false) {
                if (soundInfo.IgnorePause == true || IsPaused == false) {
                    ActiveSounds[i].Destroy();
                }
            }
        }
        // This sweep also removes sounds destroyed elsewhere, for example by the owner link or
        // fade tasks.
        ActiveSounds.RemoveAll(x => x.IsDestroyed);

        Camera currentCamera = GameRoot.Instance.CameraManager.MainCamera.Value;
        // Without a main camera, no volume or pitch is updated this frame.
        if (currentCamera == null) {
            
            return;
        }
        RotationalCamera rotationalCamera = currentCamera.transform.FindComponentUp<RotationalCamera>();
        float zoomCoefficient = 1f;
        if (rotationalCamera != null) {
            zoomCoefficient = currentCamera.fieldOfView / rotationalCamera.maxFov;
        }

        Plane[] cameraPlanes = GeometryUtility.CalculateFrustumPlanes(currentCamera);
        Vector3 audioListenerPosition = AudioListener.transform.position;

        foreach (var soundData in ActiveSounds) {
            float soundMaxVolume;
            // The cap is the sound's base volume times either the music or the effects master
            // volume.
            if (soundData.SoundInfo.IsMusic == true) {
                soundMaxVolume = soundData.SoundInfo.BaseVolume * MusicVolume;
            } else {
                soundMaxVolume = soundData.SoundInfo.BaseVolume * Volume;
            }
            float volume = soundData.Volume;
            if (soundData.SoundInfo.Position != null && soundData.SoundInfo.Position.IsAvailable) {


                Vector3 diff = currentCamera.transform.InverseTransformPoint(soundData.SoundInfo.Position.Vector3);
                soundData.Transform.position = audioListenerPosition + diff * zoomCoefficient;

                float currentVolume = soundData.AudioSource.volume;
                // In-view sounds fade up and out-of-view sounds fade down, at speed times cap per
                // second. With a cap of 0.8 and 0.1 s frames, the step is 0.24, so the volume goes
                // 0.24, 0.48, 0.72 and then is clamped at 0.8 when soundData.Volume is 1.
                if (IsSoundGeneratorInFOV(cameraPlanes, soundData)) {
                    currentVolume += dTime * soundVolumeChangeSpeed * soundMaxVolume;
                } else {
                    currentVolume -= dTime * soundVolumeChangeSpeed * soundMaxVolume;
                }
                soundData.AudioSource.volume = Mathf.Clamp(currentVolume, 0, soundMaxVolume * soundData.Volume);
            } else {
                // A sound with no available position has no fade and takes its full scaled volume
                // immediately.
                soundData.AudioSource.volume = soundMaxVolume * volume;
            }
            // Sounds that ignore time scale or pause keep their own pitch. All others are
            // multiplied by Time.timeScale, so a time scale of 0 stops them through pitch 0.
            soundData.AudioSource.pitch = soundData.SoundInfo.IgnoreTimeScale || soundData.SoundInfo.IgnorePause ? soundData.Pitch : Time.timeScale * soundData.Pitch;
            
        }
    }
    /// <summary>
    /// This is a sphere-against-frustum test. Unity's frustum plane normals point inward, so a
    /// negative distance means outside that plane. The sound is culled only when it lies further
    /// outside than its radius. With radius 2, a distance of −1.5 still counts as in view, and −3
    /// does not.
    /// </summary>
    private bool                                    IsSoundGeneratorInFOV(Plane[] frustumPlanes, SoundData soundData) {
        Vector3 generatorPosition = soundData.SoundInfo.Position.Vector3;
        float soundGeneratorRadius = soundData.SoundInfo.SoundGeneratorRadius;
        // A negative radius skips the test, so the sound is always treated as visible.
        if (soundGeneratorRadius < 0) {
            return true;
        }
        for (int i = 0; i < frustumPlanes.Length; i++) {
            float distance = frustumPlanes[i].GetDistanceToPoint(generatorPosition);
            if (distance < 0 && -distance > soundGeneratorRadius)
                return false;
        }
        return true;
    }
    private     GameObject                          GetAudioSourcePrefab(ISoundInfo soundInfo) {
        GameObject audioSourcePrefab;
        if (!AudioSourcePrefabs.TryGetValue(soundInfo.AudioSourceType, out audioSourcePrefab)) {
            throw new GameException("AudioSource " + soundInfo.AudioSourceType.ToString() + " not present. SoundName: " + soundInfo.SoundName);
        }
        return audioSourcePrefab;
    }
}
