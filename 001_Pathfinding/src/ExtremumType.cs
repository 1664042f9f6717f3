/// <summary>
/// Selects whether a minimum or a maximum is wanted.
/// </summary>
public enum ExtremumType
{
    Min,
    Max,
}
