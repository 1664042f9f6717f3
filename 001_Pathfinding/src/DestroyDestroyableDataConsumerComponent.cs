/*
 * Destroys an IDestroyable passed in as data, immediately when delay is not positive and otherwise
 * after delay seconds counted down in FixedUpdate.
 */
using System;
using UnityEngine;

public class DestroyDestroyableDataConsumerComponent : IDataConsumerComponent {

    public float delay;

    private float remaining;

    private IDestroyable Destroyable {
        get;
        set;
    }

    /// <summary>
    /// Returns true only when destruction happened immediately. A delayed or already destroyed
    /// target returns false. A new call replaces any pending target and restarts the delay.
    /// </summary>
    public override object ConsumeData(object data) {
        if (data == null) {
            throw new ArgumentNullException("data");
        }
        Destroyable = data as IDestroyable;
        if (Destroyable == null) {
            throw new GameException("consumed data is not of type IDestroyable");
        }
        
        remaining = delay;
        if (delay <= 0f) {
            return DestroyObject();
        }
        return false;
    }

    private void FixedUpdate() {
        if (Destroyable != null) {
            remaining -= Time.fixedDeltaTime;
            if (remaining <= 0f) {
                DestroyObject();
            }
        }
    }

    private bool DestroyObject() {
        // Destroyable is cleared in both branches so that FixedUpdate stops acting on it.
        if (Destroyable.IsDestroyed) {
            Destroyable = null;
            return false;
        }
        Destroyable.Destroy();
        Destroyable = null;
        return true;
    }
}
