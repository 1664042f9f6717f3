/*
 * Key/value pairs kept in ascending key order in a linked list, with duplicate keys allowed.
 * Insertion walks from the head to the first node whose key is greater than or equal to the new
 * key and inserts before it, so a new duplicate lands ahead of older equal keys. Each insertion is
 * linear in the count. Lookup and removal by key use Equals, not the comparer.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// <para>Represents a collection of keys and values.</para>
/// </summary>
public class SortedListWithDuplicates<TKey, TItem> : ICollection<KeyValuePair<TKey, TItem>>
{
    private LinkedList<KeyValuePair<TKey, TItem>> linkedList;

    /// <summary>
    /// The default comparer for TKey decides the sort order.
    /// </summary>
    private IComparer<TKey> comparer;

    public SortedListWithDuplicates()
    {
        comparer = Comparer<TKey>.Default;
        linkedList = new LinkedList<KeyValuePair<TKey, TItem>>();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return linkedList.GetEnumerator();
    }

    public IEnumerator<KeyValuePair<TKey, TItem>> GetEnumerator()
    {
        return linkedList.GetEnumerator();
    }
    public void Add(KeyValuePair<TKey, TItem> item)
    {
        LinkedListNode<KeyValuePair<TKey, TItem>> node = linkedList.First;
        if (node == null)
        {
            linkedList.AddFirst(item);
            return;
        }

        while (node != null)
        {
            // Keys 1,3,3 plus a new 3 stop at the first 3, giving 1,3(new),3,3. A new 5 finds no
            // stop and is appended by AddLast.
            if (comparer.Compare(node.Value.Key, item.Key) >= 0)
            {
                linkedList.AddBefore(node, item);
                return;
            }
            node = node.Next;
        }
        linkedList.AddLast(item);
    }
    public void Add(TKey key, TItem val)
    {
        LinkedListNode<KeyValuePair<TKey, TItem>> newNode = new LinkedListNode<KeyValuePair<TKey, TItem>>(new KeyValuePair<TKey, TItem>(key, val));
        LinkedListNode<KeyValuePair<TKey, TItem>> node = linkedList.First;
        if (node == null)
        {
            linkedList.AddFirst(newNode);
            return;
        }

        while (node != null)
        {
            if (comparer.Compare(node.Value.Key, key) >= 0)
            {
                linkedList.AddBefore(node, newNode);
                return;
            }
            node = node.Next;
        }
        linkedList.AddLast(newNode);
    }

    public void Clear()
    {
        linkedList.Clear();
    }

    /// <summary>
    /// Matches on both key and value with default equality.
    /// </summary>
    public bool Contains(KeyValuePair<TKey, TItem> item)
    {
        return linkedList.Contains(item);
    }

    public bool Contains(TKey key)
    {
        foreach (var item in linkedList)
        {
            // Matches by Equals, so a key type whose Equals and comparer disagree can sort by one
            // and match by the other.
            if (item.Key.Equals(key))
                return true;
        }
        return false;
    }
    public void CopyTo(KeyValuePair<TKey, TItem>[] array, int arrayIndex)
    {
        linkedList.CopyTo(array, arrayIndex);
    }
    public bool Remove(KeyValuePair<TKey, TItem> item)
    {
        return linkedList.Remove(item);
    }
    /// <summary>
    /// Removes only the first match. Among duplicates inserted through Add, that is the most
    /// recently added.
    /// </summary>
    public bool Remove(TKey key)
    {
        LinkedListNode<KeyValuePair<TKey, TItem>> node = linkedList.First;
        while (node != null)
        {
            if (node.Value.Key.Equals(key))
            {
                linkedList.Remove(node);
                return true;
            }
            node = node.Next;
        }
        return false;
    }

    public int Count
    {
        get { return linkedList.Count; }
    }

    public bool IsReadOnly
    {
        get { return false; }
    }

    /// <summary>
    /// Returns the value with the smallest key. On an empty list, First is null and this access
    /// throws.
    /// </summary>
    public TItem FirstValue
    {
        get
        {
            return linkedList.First.Value.Value;
        }
    }

    /// <summary>
    /// Yields values lazily in key order.
    /// </summary>
    public IEnumerable<TItem> Values
    {
        get
        {
            LinkedListNode<KeyValuePair<TKey, TItem>> node = linkedList.First;
            while (node != null)
            {
                yield return node.Value.Value;
                node = node.Next;
            }
            yield break;
        }
    }

}
