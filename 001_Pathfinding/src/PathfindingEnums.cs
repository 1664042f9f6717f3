/// <summary>
/// Graph debug display modes, graph update threading options and connection kinds.
/// </summary>
public enum GraphDebugMode
{
    Areas,
    G,
    H,
    F,
    Penalty,
    Connections,
    Tags,
}
public enum GraphUpdateThreading
{
    UnityThread,
    SeparateThread,
    SeparateAndUnityInit,
}
public enum ConnectionType
{
    Connection,
    ModifyNode,
}
