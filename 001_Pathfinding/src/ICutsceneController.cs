/*
 * Cutscene player with play, stop, pause, running state and an end event, plus a name-keyed
 * registry of objects with untyped and typed lookup.
 */
using System;
public interface ICutsceneController
{
    event EventHandler CutsceneEnded;
    void Play();
    void Stop();
    bool IsRunning { get; }
    bool IsPaused { get; set; }
    void RegisterObject(string name, object obj);
    void DeregisterObject(string name);
    object GetObject(string name);
    T GetObject<T>(string name);
    bool ContainsObject(string name);
}
