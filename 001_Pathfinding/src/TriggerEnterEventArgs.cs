/// <summary>
/// Event data wrapping the other Collider, set at construction.
/// </summary>
public class TriggerEnterEventArgs : System.EventArgs
{
    public TriggerEnterEventArgs(UnityEngine.Collider other)
    {
        Other = other;
    }

    public UnityEngine.Collider Other { get; protected set; }
}
