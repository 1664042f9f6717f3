/// <summary>
/// Link kinds: fixed or hanging.
/// </summary>
public enum LinkType
{
    Fixed,
    Hanging
}
