/// <summary>
/// Chooses whether an animation time is read in seconds or as a normalized value.
/// </summary>
public enum AnimationTimeType
{
    Seconds,
    Normalized
}
