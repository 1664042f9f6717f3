/*
 * Event data holding one Collider, writable only by subclasses.
 */
using System;

public class TriggerExitEventArgs : System.EventArgs
{
    public TriggerExitEventArgs(UnityEngine.Collider other)
    {
        Other = other;
    }

    public UnityEngine.Collider Other { get; protected set; }
}
