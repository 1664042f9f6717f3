/// <summary>
/// How an object is let go; NoRelease is -1, so Normal starts at zero.
/// </summary>
public enum ReleaseMode
{
    NoRelease = -1,
    Normal,
    Explosion,
    Throw,
    Shot
}
