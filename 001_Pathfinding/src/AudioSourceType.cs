/// <summary>
/// Two audio source kinds: a default one and a long-range one.
/// </summary>
public enum AudioSourceType
{
    _default,
    LongRange,
}
