/// <summary>
/// Whether scene loading runs in Awake, which is zero, or in Start.
/// </summary>
public enum SceneLoadMethod 
{
    Awake = 0,
    Start
}
