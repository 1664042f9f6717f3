/*
 * Logging helpers that write arrays, jagged arrays, two-dimensional arrays, enumerables and
 * animation states to the Unity console through Debug.Log. Each helper logs a message for a null
 * input and returns instead of throwing. The overloads that take a title log it first and then
 * delegate to the untitled version.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class DebugUtils
{
	/// <summary>
	/// Logs one line per null element, with its index; nothing is logged when no element is null.
	/// </summary>
	public static void IsNullInArray<T>(T[] array)
	{
		if (array == null)
		{
			Debug.Log("Array is NULL.");
			return;
		}
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i] == null)
			{
				Debug.Log("NULL value at index: " + i);
			}
		}
	}

    public static void PrintAnimations(Animation animation, params string[] animationsToPrint)
    {
        if (animation == null)
        {
            Debug.Log("animation is NULL.");
            return;
        }
        string printString = string.Empty;
        foreach (AnimationState animState in animation)
        {
            // A null filter prints every state. Otherwise Array.Find returns null when no name
            // matches, so that state is skipped. Calling with no names passes an empty array,
            // which skips every state and logs nothing.
            if (animationsToPrint != null && (Array.Find(animationsToPrint, (x) => { return x == animState.name; }) == null))
            {
                continue;
            }
            var substring = string.Format("name {0}   weight {1}   nTime {2}   enabled {3}\n", animState.name, animState.weight, animState.normalizedTime, animState.enabled);
			printString += substring;
        }
        // The states are gathered into one string so they appear as a single console entry.
        if (!string.IsNullOrEmpty(printString))
        {
            Debug.Log(printString);
        }
    }
	
    public static void PrintArray<T>(T[] array, string title, bool beginEndDecorate)
    {
        Debug.Log(title);
		PrintArray(array, beginEndDecorate);
    }
	
	public static void PrintArray<T>(T[] array, bool beginEndDecorate)
    {
        if (array == null)
        {
            Debug.Log("Array is NULL.");
            return;
        }
		if (beginEndDecorate)
		{
			Debug.Log(string.Format( "==========ARRAY[{0}]==========", array.Length));
		}
        string printString = string.Empty;
        // All elements go on one line separated by spaces, each in its string form.
        for (int i = 0; i < array.Length; ++i)
        {
            printString += array[i] + " ";
        }
        Debug.Log(printString);
		if (beginEndDecorate)
		{
			Debug.Log("==================================");
		}
    }

    public static void PrintArray<T>(T[][] array, bool beginEndDecorate)
    {
        if (array == null)
        {
            Debug.Log("Array is NULL.");
            return;
        }
        if (beginEndDecorate)
        {
            Debug.Log(string.Format("==========ARRAY[{0},[]]==========", array.Length));
        }
        for (int i = 0; i < array.Length; i++)
        {
            string printString = string.Empty;
            var array2 = array[i];
            // A null inner array logs NULL on its own line, and the remaining rows are still
            // printed.
            if (array2 == null)
            {
                Debug.Log("NULL");
                continue;
            }
            for (int j = 0; j < array2.Length; j++)
            {
                printString += array2[j] + " ";
            }
            Debug.Log(printString);
        }
        if (beginEndDecorate)
        {
            Debug.Log("==================================");
        }
    }
	
    public static void PrintArray<T>(T[,] array, string title, bool beginEndDecorate)
    {
        Debug.Log(title);
        PrintArray<T>(array, beginEndDecorate);
    }

    public static void PrintArray<T>(T[,] array, bool beginEndDecorate)
    {
        if (array == null)
        {
            Debug.Log("Array is NULL.");
            return;
        }

        var n = array.GetLength(0);
        var m = array.GetLength(1);
        if (beginEndDecorate)
        {
            Debug.Log(string.Format("==========ARRAY[{0},{1}]==========", n, m));
        }
        // The outer loop runs over the second index, so each logged line is one column. A [2,3]
        // array logs 3 lines, and line j holds array[0,j] and array[1,j].
        for (int j = 0; j < m; j++)
        {
            string printString = string.Empty;
            for (int i = 0; i < n; ++i)
            {
                printString += array[i, j] + " ";
            }
            Debug.Log(printString);
        }
        if (beginEndDecorate)
        {
            Debug.Log("==================================");
        }
    }

    public static void PrintEnumerable<T>(IEnumerable<T> enumerable, string title, bool beginEndDecorate)
    {
        Debug.Log(title);
        PrintEnumerable(enumerable, beginEndDecorate);
    }

    public static void PrintEnumerable<T>(IEnumerable<T> enumerable, bool beginEndDecorate)
    {
        if (enumerable == null)
        {
            Debug.Log("Enuerable is NULL.");
            return;
        }

        var enumer = enumerable.GetEnumerator();
        
        if (beginEndDecorate)
        {
            Debug.Log("==========Enumerable[...]==========");
        }

        // Each element is a separate console entry, unlike the array printers, which join a row
        // into one string.
        while (enumer.MoveNext())
        {
            Debug.Log(enumer.Current);
        }

        if (beginEndDecorate)
        {
            Debug.Log("==================================");
        }
    }
}
