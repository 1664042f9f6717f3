/*
 * Static extension helpers for arrays, lists and Unity objects; every method is stateless, so
 * calls can be made in any order. The filtering helpers (ConvertLoosy, RemoveAll and the predicate
 * ToArray) work in two passes. The first pass runs the predicate once per element, stores each
 * result in a bool array and counts the hits. The second pass copies into an output array sized to
 * exactly that count. MaxBy and MinBy both go through ExtremumBy, and Pop builds on the list Last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


/// <summary>
/// Extensions for common types.
/// </summary>
public static class Extensions
{
    /// <summary>
    /// Uses the default equality comparer, so a null obj matches null entries and IEquatable types
    /// compare by value; the scan is linear and stops at the first match.
    /// </summary>
    public static bool Contains<T>(this T[] array, T obj)
    {
        for (int i = 0; i < array.Length; i++)
        {
            if (EqualityComparer<T>.Default.Equals(obj, array[i]))
            {
                return true;
            }
        }

        return false;
    }
    
    /// <summary>
    /// Throws on an empty array instead of returning default(T), so callers can tell "no last
    /// element" apart from a stored default value.
    /// </summary>
    public static T Last<T>(this T[] array)
    {
        if (array.Length == 0)
        {
            throw new InvalidOperationException("Array is empty!");
        }

        return array[array.Length - 1];
    }

    /// <summary>
    /// Returns the index of the first equal element, so with duplicates the earliest wins; returns
    /// -1 when nothing matches.
    /// </summary>
    public static int GetIndex<T>(this T[] array, T obj)
    {
        for (int i = 0; i < array.Length; i++)
        {
            if (EqualityComparer<T>.Default.Equals(obj, array[i]))
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Returns the first element the predicate accepts. On no match, value is default(T) and the
    /// result is false, so only the return value separates a miss from a matching default.
    /// </summary>
    public static bool TryGetValue<T>(this T[] array, Predicate<T> predicate, out T value)
    {
        for (int i = 0; i < array.Length; i++)
        {
            if (predicate(array[i]))
            {
                value = array[i];
                return true;
            }
        }

        value = default(T);
        return false;
    }

    /// <summary>
    /// The output keeps the input's length and order; conversion is called exactly once per
    /// element.
    /// </summary>
    public static TOutput[] Convert<TInput, TOutput>(this TInput[] array, Func<TInput, TOutput> convertion)
    {
        if (convertion == null) throw new ArgumentNullException("convertion");

        TOutput[] outputArray = new TOutput[array.Length];
        for (int i = 0; i < outputArray.Length; i++)
        {
            outputArray[i] = convertion(array[i]);
        }

        return outputArray;
    }

    /// <summary>
    /// Each element is downcast to TOutput at runtime, so an element that is not actually a TOutput
    /// makes the cast throw.
    /// </summary>
    public static TOutput[] Convert<TInput, TOutput>(this TInput[] array) where TOutput : TInput
    {
        TOutput[] outputArray = new TOutput[array.Length];
        for (int i = 0; i < outputArray.Length; i++)
        {
            outputArray[i] = (TOutput) array[i];
        }

        return outputArray;
    }

    /// <summary>
    /// The predicate result is cached per element, so conversionFunc runs only on accepted
    /// elements. For example, [1, -2, 3] with x &gt; 0 gives trueCount 2 and output [conv(1),
    /// conv(3)].
    /// </summary>
    public static TOutput[] ConvertLoosy<TInput, TOutput>(this TInput[] array, Predicate<TInput> isConvertibleFunc, Func<TInput, TOutput> conversionFunc)
    {
        if (isConvertibleFunc == null) throw new ArgumentNullException("isConvertibleFunc");
        if (conversionFunc == null) throw new ArgumentNullException("conversionFunc");
    
        // An empty input returns a fresh empty array before any buffers are allocated.
        if (array.Length == 0)
        {
            return new TOutput[0];
        }
        
        bool[] isConvertible = new bool[array.Length];
        int trueCount = 0;
        for (int i = 0; i < isConvertible.Length; i++)
        {
            isConvertible[i] = isConvertibleFunc(array[i]);
            if (isConvertible[i])
            {
                trueCount++;
            }
        }

        TOutput[] outputArray = new TOutput[trueCount];
        int nextConvertableIndex = 0;
        for (int i = 0; i < isConvertible.Length; i++)
        {
            if (isConvertible[i])
            {
                outputArray[nextConvertableIndex] = conversionFunc(array[i]);
                nextConvertableIndex++;
            }
        }

        return outputArray;
    }
    
    /// <summary>
    /// A left fold seeded with the first element. For [1, 2, 3] with addition, (1 + 2) + 3 = 6; a
    /// single-element array is returned without calling func.
    /// </summary>
    public static TInput Aggregate<TInput>(this TInput[] array, Func<TInput, TInput, TInput> func)
    {
        if (array.Length == 0)
        {
            throw new InvalidOperationException("Container is empty.");
        }
        
        TInput aggregation = array[0];
        
        for (int i = 1; i < array.Length; i++)
        {
            aggregation = func(aggregation, array[i]);
        }
        
        return aggregation;
    }

    public static TInput ExtremumBy<TInput, TKey>(this TInput[] array, Func<TInput, TKey> func, ExtremumType extremum)
    {
        // Keys are projected once up front, so func runs exactly once per element.
        TKey[] convertedArray = Convert(array, func);


        // The extremum is taken with LINQ over the keys. The loop below then returns the first
        // element whose key equals it, so ties go to the earliest element: keys [3, 7, 7] with Max
        // return the element at index 1.
        TKey maxValue = extremum == ExtremumType.Max ? convertedArray.Max() : convertedArray.Min();
        
        for (int i = 0; i < convertedArray.Length; i++)
        {
            if (EqualityComparer<TKey>.Default.Equals(maxValue, convertedArray[i]))
            {
                return array[i];
            }
        }

        // Reached only if no key compares equal to the value LINQ returned.
        return default(TInput);
    }
    
    public static TInput MaxBy<TInput, TKey>(this TInput[] array, Func<TInput, TKey> func)
    {
        return ExtremumBy(array, func, ExtremumType.Max);
    }

    public static TInput MinBy<TInput, TKey>(this TInput[] array, Func<TInput, TKey> func)
    {
        return ExtremumBy(array, func, ExtremumType.Min);
    }

    /// <summary>
    /// Builds a new array and leaves the input untouched. For [a, b, c] where only b matches,
    /// trueCount is 1 and the result is [a, c].
    /// </summary>
    public static T[] RemoveAll<T>(this T[] array, Predicate<T> predicate)
    {
        if (predicate == null) throw new ArgumentNullException("predicate");

        bool[] hitBits = new bool[array.Length];
        int trueCount = 0;
        for (int i = 0; i < hitBits.Length; i++)
        {
            if (predicate(array[i]))
            {
                hitBits[i] = true;
                trueCount++;
            }
        }

        T[] outputArray = new T[array.Length - trueCount];
        int nextInputIndex = 0;
        for (int i = 0; i < hitBits.Length; i++)
        {
            if (!hitBits[i])
            {
                outputArray[nextInputIndex] = array[i];
                nextInputIndex++;
            }
        }

        return outputArray;
    }
    
    #region Unity extensions

    /// <summary>
    /// Method for getting a component and logging an error message if there is no such component.
    /// Must be invoked in Awake.
    /// </summary>
    public static T GetSafeComponent<T>(this GameObject obj) where T : MonoBehaviour
    {
        // A missing component is logged with obj as the log context but still returned as null, so
        // callers must check the result.
        var comp = obj.GetComponent<T>();
        if (comp == null)
        {
            Debug.LogError("Expected to find component of type " + typeof (T) + " but found none: " +
                           obj.name, obj);
        }

        return comp;
    }

    /// <summary>
    /// Looks only at direct children, not the object itself or deeper descendants, and collects at
    /// most one component per child.
    /// </summary>
    public static T[] GetComponentsInChildrenShallow<T>(this GameObject go) where T : MonoBehaviour
    {
        List<T> components = new List<T>();
        Transform tr = go.transform;
        int cCount = tr.childCount;
        for (int i = 0; i < cCount; i++)
        {
            Transform child = tr.GetChild(i);
            T comp = child.GetComponent(typeof (T)) as T;
            if (comp != null)
            {
                components.Add(comp);
            }
        }

        return components.ToArray();
    }



    #endregion

    /// <summary>
    /// Returns null for an empty list, which the class constraint allows. The strict less-than
    /// keeps the earliest item on ties: values [5, 2, 2] return the item at index 1.
    /// </summary>
    public static T Min<T, TValue>(this IList<T> list, Func<T, TValue> func) where T : class
    {
        if (list.Count == 0)
        {
            return null;
        }

        T lowestItem = list[0];
        TValue lowestValue = func(lowestItem);
        var comparer = Comparer<TValue>.Default;

        for (int i = 1; i < list.Count; i++)
        {
            T item = list[i];
            TValue value = func(item);
            int compare = comparer.Compare(value, lowestValue);
            if (compare < 0)
            {
                lowestValue = value;
                lowestItem = item;
            }
        }
         
        return lowestItem;
    }

    /// <summary>
    /// Mirrors Min with a strict greater-than, so the earliest of several equal highest values is
    /// returned; an empty list gives null.
    /// </summary>
    public static T Max<T, TValue>(this IList<T> list, Func<T, TValue> func) where T : class
    {
        if (list.Count == 0)
        {
            return null;
        }

        T highestItem = list[0];
        TValue highestValue = func(highestItem);
        var comparer = Comparer<TValue>.Default;

        for (int i = 1; i < list.Count; i++)
        {
            T item = list[i];
            TValue value = func(item);
            int compare = comparer.Compare(value, highestValue);
            if (compare > 0)
            {
                highestValue = value;
                highestItem = item;
            }
        }

        return highestItem;
    }

    /// <summary>
    /// Casts each element to TResult in list order; an element of another runtime type makes the
    /// cast throw.
    /// </summary>
    public static TResult[] ToArrayAs<T, TResult>(this IList<T> list) where TResult : T
    {
        TResult[] array = new TResult[list.Count];
        for (int i = 0; i < array.Length; i++)
        {
            array[i] = (TResult) list[i];
        }

        return array;
    }

    /// <summary>
    /// The same two-pass filter as ConvertLoosy, but it copies the accepted items unchanged;
    /// isValid runs once per item.
    /// </summary>
    public static T[] ToArray<T>(this IList<T> list, Func<T, bool> isValid)
    {
        if (isValid == null)
        {
            throw new ArgumentNullException("isValid");
        }
        
        bool[] isValidArray = new bool[list.Count];
        int validCount = 0;
        
        for (int i = 0; i < isValidArray.Length; i++)
        {
            bool valid = isValid(list[i]);
            isValidArray[i] = valid;
            if (valid)
            {
                validCount++;
            }
        }
        
        T[] resultArray = new T[validCount];
        int validIndex = 0;
        for (int i = 0; i < isValidArray.Length; i++)
        {
            if (isValidArray[i])
            {
                resultArray[validIndex] = list[i];
                validIndex++;
            }
        }

        return resultArray;
    }
    
    public static int FindIndex<T>(this IList<T> list, T obj)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (EqualityComparer<T>.Default.Equals(obj, list[i]))
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Appends in array order through list.Add; a null array throws before anything is added.
    /// </summary>
    public static void AddRange<T>(this IList<T> list, T[] array)
    {
        if (array == null)
        {
            throw new ArgumentNullException("array");
        }
        
        for (int i = 0; i < array.Length; i++)
        {
            list.Add(array[i]);
        }
    }
    
    /// <summary>
    /// Enumerates once and appends in enumeration order; a null enumerable throws before the list
    /// is touched.
    /// </summary>
    public static void AddRange<T>(this IList<T> list, IEnumerable<T> enumerable)
    {
        if (enumerable == null)
        {
            throw new ArgumentNullException("enumerable");
        }
        
        foreach (T obj in enumerable)
        {
            list.Add(obj);
        }
    }

    /// <summary>
    /// Returns a new list and keeps the source order. Items not in exceptList are kept even when
    /// duplicated, and membership uses default equality through a HashSet.
    /// </summary>
    public static IList<T> Except<T>(this IList<T> list, IList<T> exceptList)
    {
        if (exceptList == null)
        {
            throw new ArgumentNullException("exceptList");
        }

        var resultingList = new List<T>(list.Count);
        
        // An empty source returns early, so the HashSet is never built; the null check on
        // exceptList has still run.
        if (list.Count == 0)
        {
            return resultingList;
        }

        var exceptSet = new HashSet<T>(exceptList);

        for (int i = 0; i < list.Count; i++)
        {
            if (!exceptSet.Contains(list[i]))
            {
                resultingList.Add(list[i]);
            }
        }
        
        return resultingList;
    }
    
    /// <summary>
    /// Counts every element the predicate accepts; an empty list gives 0.
    /// </summary>
    public static int CountOf<T>(this IList<T> list, Predicate<T> predicate)
    {
        if (predicate == null)
        {
            throw new ArgumentNullException("predicate");
        }

        int count = 0;
        foreach (T obj in list)
        {
            if (predicate(obj))
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Scans from startingIndex to the end and returns default(T) on no match, which cannot be told
    /// apart from a matching default value.
    /// </summary>
    public static T FindFirstStartingAt<T>(this IList<T> list, int startingIndex, Predicate<T> predicate)
    {
        if (predicate == null)
        {
            throw new ArgumentNullException("predicate");
        }

        for (int i = startingIndex; i < list.Count; i++)
        {
            if (predicate(list[i]))
            {
                return list[i];
            }
        }

        return default(T);
    }

    /// <summary>
    /// Shuffles in place from the end: count is decremented first, then a partner index is drawn
    /// from 0 to count inclusive and the two are swapped. For three items, the first step has count
    /// 2 and an index from 0 to 2.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        System.Random random = new System.Random();

        int count = list.Count;
        while (count > 1)
        {
            count--;
            int index = random.Next(count + 1);
            
            T tmp = list[index];
            list[index] = list[count];
            list[count] = tmp;
        }
    }

    /// <summary>
    /// Throws on an empty list rather than returning default(T).
    /// </summary>
    public static T Last<T>(this IList<T> list)
    {
        if (list.Count == 0)
        {
            throw new InvalidOperationException();
        }

        return list[list.Count - 1];
    }

    public static T Pop<T>(this IList<T> list)
    {
        // Last throws on an empty list before RemoveAt runs, so an empty list is left unchanged.
        T item = Last(list);
        list.RemoveAt(list.Count - 1);
        return item;
    }

    /// <summary>
    /// A depth-first, pre-order search that checks target itself before its children, in child
    /// order; it returns the first Transform with that exact name, or null.
    /// </summary>
    public static Transform Search(this Transform target, string name)
    {
        if (target.name == name)
        {
            return target;
        }

        for (int i = 0; i < target.childCount; i++)
        {
            Transform result = Search(target.GetChild(i), name);
            if (result != null)
            {
                return result;
            }
        }

        return null;
    }
}
