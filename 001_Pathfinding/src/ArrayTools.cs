using System;
using System.Collections.Generic;

/// <summary>
/// Array helpers. The ones that change contents return a new array and leave the input untouched,
/// so callers assign the result back. Random picks use UnityEngine.Random.
/// </summary>
public static class ArrayTools
{
    /// <summary>
    /// A copy of array with item appended; a null array counts as empty.
    /// </summary>
    public static T[] PushLast<T>(this T[] array, T item)
    {
        int length = array == null ? 0 : array.Length;
        T[] result = new T[length + 1];
        if (length > 0)
        {
            Array.Copy(array, result, length);
        }
        result[length] = item;
        return result;
    }

    /// <summary>
    /// A copy of array without the elements equal to item.
    /// </summary>
    public static T[] RemoveAll<T>(this T[] array, T item)
    {
        EqualityComparer<T> comparer = EqualityComparer<T>.Default;
        return Extensions.RemoveAll(array, x => comparer.Equals(x, item));
    }

    /// <summary>
    /// A copy of array without the elements from startIndex to endIndex, both included; removes
    /// nothing when endIndex is below startIndex. E.g. (0, 1) drops the first two elements.
    /// </summary>
    public static T[] RemoveRange<T>(T[] array, int startIndex, int endIndex)
    {
        int count = endIndex - startIndex + 1;
        if (count <= 0)
        {
            return (T[])array.Clone();
        }
        if (startIndex < 0 || endIndex >= array.Length)
        {
            throw new ArgumentOutOfRangeException("endIndex");
        }

        T[] result = new T[array.Length - count];
        Array.Copy(array, result, startIndex);
        Array.Copy(array, endIndex + 1, result, startIndex, array.Length - endIndex - 1);
        return result;
    }

    /// <summary>
    /// A copy of array in random order (Fisher–Yates).
    /// </summary>
    public static T[] Shuffle<T>(T[] array)
    {
        T[] result = (T[])array.Clone();
        for (int i = result.Length - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T tmp = result[i];
            result[i] = result[j];
            result[j] = tmp;
        }
        return result;
    }

    /// <summary>
    /// A uniformly random element; throws on an empty array.
    /// </summary>
    public static T GetRandomItem<T>(this T[] array)
    {
        if (array.Length == 0)
        {
            throw new InvalidOperationException("The array is empty.");
        }
        return array[UnityEngine.Random.Range(0, array.Length)];
    }

    /// <summary>
    /// A random element, each picked in proportion to its weight (same index); elements with a
    /// weight of zero or less are never picked, unless no weight is positive, then the pick is
    /// uniform. Throws on an empty array.
    /// </summary>
    public static T GetRandomItemByWeights<T>(this T[] array, float[] weights)
    {
        if (weights.Length != array.Length)
        {
            throw new ArgumentException("weights must have one entry per element", "weights");
        }

        float total = 0f;
        for (int i = 0; i < weights.Length; i++)
        {
            if (weights[i] > 0f)
            {
                total += weights[i];
            }
        }
        if (total <= 0f)
        {
            return array.GetRandomItem();
        }

        // Random.value may be exactly 1, so the last positively weighted element is the fallback.
        float pick = UnityEngine.Random.value * total;
        int last = 0;
        for (int i = 0; i < array.Length; i++)
        {
            if (weights[i] > 0f)
            {
                last = i;
                pick -= weights[i];
                if (pick < 0f)
                {
                    return array[i];
                }
            }
        }
        return array[last];
    }

    /// <summary>
    /// Like GetRandomItemByWeights(weights), with each element's weight given by weight.
    /// </summary>
    public static T GetRandomItemByWeights<T>(this T[] array, Func<T, float> weight)
    {
        return array.GetRandomItemByWeights(array.Convert(weight));
    }

    /// <summary>
    /// A copy of array keeping only the first of equal elements, in their order.
    /// </summary>
    public static T[] Distinct<T>(this T[] array)
    {
        var seen = new HashSet<T>();
        var result = new List<T>(array.Length);
        foreach (T item in array)
        {
            if (seen.Add(item))
            {
                result.Add(item);
            }
        }
        return result.ToArray();
    }
}
