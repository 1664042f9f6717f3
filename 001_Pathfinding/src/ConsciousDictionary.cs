using System;
using System.Collections.Generic;

/// <summary>
/// Dictionary that raises DictionaryChanged after every add, remove and clear, so listeners
/// always see the dictionary already updated. Sibling of ConsciousCollection.
/// </summary>
public class ConsciousDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
{
    private readonly Dictionary<TKey, TValue> items = new Dictionary<TKey, TValue>();

    public ConsciousDictionary()
    {
    }

    public event EventHandler<DictionaryChangedEventArgs<TKey, TValue>> DictionaryChanged;

    public int Count
    {
        get { return this.items.Count; }
    }

    public ICollection<TValue> Values
    {
        get { return this.items.Values; }
    }

    /// <summary>
    /// Like Dictionary.Add, throws when the key is already present.
    /// </summary>
    public void Add(TKey key, TValue value)
    {
        this.items.Add(key, value);
        this.OnDictionaryChanged(DictionaryChangeType.Added, key, value);
    }

    /// <summary>
    /// Returns false, and raises nothing, when the key is null or not present.
    /// </summary>
    public bool Remove(TKey key)
    {
        TValue value;
        if (key == null || !this.items.TryGetValue(key, out value))
        {
            return false;
        }

        this.items.Remove(key);
        this.OnDictionaryChanged(DictionaryChangeType.Removed, key, value);
        return true;
    }

    /// <summary>
    /// Removes every entry that matches, one Removed event each; returns how many were removed.
    /// </summary>
    public int RemoveAll(Predicate<KeyValuePair<TKey, TValue>> match)
    {
        var keys = new List<TKey>();
        foreach (KeyValuePair<TKey, TValue> entry in this.items)
        {
            if (match(entry))
            {
                keys.Add(entry.Key);
            }
        }

        foreach (TKey key in keys)
        {
            this.Remove(key);
        }

        return keys.Count;
    }

    public bool ContainsKey(TKey key)
    {
        return key != null && this.items.ContainsKey(key);
    }

    /// <summary>
    /// Empties the dictionary first, then reports each former entry as Removed.
    /// </summary>
    public void Clear()
    {
        var entries = new List<KeyValuePair<TKey, TValue>>(this.items);
        this.items.Clear();

        foreach (KeyValuePair<TKey, TValue> entry in entries)
        {
            this.OnDictionaryChanged(DictionaryChangeType.Removed, entry.Key, entry.Value);
        }
    }

    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
    {
        return this.items.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }

    private void OnDictionaryChanged(DictionaryChangeType changeType, TKey key, TValue value)
    {
        if (this.DictionaryChanged != null)
        {
            this.DictionaryChanged(this, new DictionaryChangedEventArgs<TKey, TValue>(changeType, key, value));
        }
    }
}
