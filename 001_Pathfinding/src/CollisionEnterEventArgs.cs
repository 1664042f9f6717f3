/// <summary>
/// Event data wrapping one ICollision, fixed at construction for outside readers.
/// </summary>
public class CollisionEnterEventArgs : System.EventArgs
{
    public CollisionEnterEventArgs(ICollision collisionInfo)
    {
        CollisionInfo = collisionInfo;
    }

    public ICollision CollisionInfo { get; protected set; }
}
