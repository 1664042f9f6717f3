/*
 * Ties a playing sound's lifetime to an owner object by listening to the destroyed events of both.
 * If the owner goes first, the sound is destroyed at once or faded out through a task. If the
 * sound goes first, the link simply dissolves. Either path unsubscribes both handlers and drops
 * both references, so the link acts at most once. The event subscriptions are what keep this
 * object reachable after construction.
 */
using System;

public class SoundLifeControlledByOwner {
    private IDestroyed         Owner {
        get;
        set;
    }
    private ISoundData         SoundData {
        get;
        set;
    }
    private float              DimnishTime {
        get;
        set;
    }

    public SoundLifeControlledByOwner(ISoundData soundData, IDestroyed owner, float dimnishTime) {
        if(soundData == null) {
            throw new ArgumentNullException("soundData");
        }
        SoundData = soundData;
        if(owner == null ) {
            throw new ArgumentNullException("controller");
        }
        Owner = owner;
        DimnishTime = dimnishTime;
        // Both objects must be assigned before subscribing, because each handler uses both
        // references.
        RegisterEvents();
    }

    private void Controller_Destroyed(object sender, EventArgs e) {
        DeregisterEvents();
        // A sound already destroyed by other means needs no fade.
        if(!SoundData.IsDestroyed) {
            if(DimnishTime == 0 ) {
                SoundData.Destroy();
            } else {
                // The fade rate is the reciprocal of the fade time. A fade time of 2 gives 0.5 per
                // unit of time, and the task is told to destroy the sound when the fade finishes.
                DimnishSoundTask task = new DimnishSoundTask(SoundData, 1f / DimnishTime, destroyAfterDimnishing: true);
                GameRoot.Instance.TaskManager.Add(task);
            }
        }
        // References are cleared only after the handlers are removed, because deregistering reads
        // both properties.
        CleanUp();
    }
    private void SoundData_Destroyed(object sender, EventArgs e) {
        DeregisterEvents();
        CleanUp();
    }

    private void RegisterEvents() {
        SoundData.Destroyed += SoundData_Destroyed;
        Owner.Destroyed     += Controller_Destroyed;
    }

    private void DeregisterEvents() {
        SoundData.Destroyed -= SoundData_Destroyed;
        Owner.Destroyed     -= Controller_Destroyed;
    }

    private void CleanUp() {
        this.SoundData = null;
        this.Owner = null;
    }
}
