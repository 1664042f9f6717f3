/*
 * Carries a change type and the changed item. The generic subclass hides Item behind a getter that
 * casts the stored object back to T.
 */
using System;

public class CollectionChangedEventArgs : System.EventArgs
{
    public CollectionChangedEventArgs(CollectionChangeType changeType, object item)
    {
        this.CollectionChangeType = changeType;
        this.Item = item;
    }

    public CollectionChangeType CollectionChangeType { get; set; }
    public object Item { get; protected set; }
}

public class CollectionChangedEventArgs<T> : CollectionChangedEventArgs
{
    public CollectionChangedEventArgs(CollectionChangeType changeType, T item)
        : base(changeType, item)
    { }

    public new T Item
    {
        get
        {
            return (T)base.Item;
        }
    }
}
