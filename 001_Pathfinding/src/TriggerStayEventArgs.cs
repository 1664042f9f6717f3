/// <summary>
/// Event data carrying the other Collider given to the constructor.
/// </summary>
public class TriggerStayEventArgs : System.EventArgs
{
    public TriggerStayEventArgs(UnityEngine.Collider other)
    {
        Other = other;
    }

    public UnityEngine.Collider Other { get; protected set; }
}
