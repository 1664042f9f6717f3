/*
 * Event data holding one ICollision, writable only from this class or subclasses.
 */
using System;

public class CollisionExitEventArgs : System.EventArgs
{
    public CollisionExitEventArgs(ICollision collisionInfo)
    {
        CollisionInfo = collisionInfo;
    }

    public ICollision CollisionInfo { get; protected set; }
}
