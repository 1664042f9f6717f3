/// <summary>
/// Tells whether an entry was added to or removed from a dictionary.
/// </summary>
public enum DictionaryChangeType
{
    Added,
    Removed
}
