/// <summary>
/// Event data wrapping one ICollision, set once through the constructor.
/// </summary>
public class CollisionStayEventArgs : System.EventArgs
{
    public CollisionStayEventArgs(ICollision collisionInfo)
    {
        CollisionInfo = collisionInfo;
    }

    public ICollision CollisionInfo { get; protected set; }
}
