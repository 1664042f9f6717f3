/// <summary>
/// Tells whether an item was added to or removed from a collection.
/// </summary>
public enum CollectionChangeType
{
    Added,
    Removed
}
