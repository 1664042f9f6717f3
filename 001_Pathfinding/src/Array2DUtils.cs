/*
 * Rotates a rectangular 2D array a quarter turn into a new array with its two dimensions swapped,
 * leaving the input unchanged; the two methods turn in opposite directions, so applying one after
 * the other gives back the original layout.
 */
using UnityEngine;

public class Array2DUtils
{
    public static T[,] RotateOnceDirRow<T>(T[,] array)
    {
        if (array == null)
            throw new System.NullReferenceException("array must not be null.");

        T[,] newArray = new T[array.GetLength(1), array.GetLength(0)];
        int multipliedRowLength = array.GetLength(0);
        int multipliedColumnLength = array.GetLength(1);

        for (int y = 0; y < multipliedColumnLength; y++)
        {
            for (int x = 0; x < multipliedRowLength; x++)
            {
                // Reverses the first index: in a 2x3 input, array[0,0] lands at newArray[2,0] and
                // array[1,2] at newArray[0,1].
                newArray[multipliedColumnLength - y - 1, x] = array[x, y];
            }
        }

        return newArray;
    }

    public static T[,] RotateOnceDirCol<T>(T[,] array)
    {
        if (array == null)
            throw new System.NullReferenceException("array must not be null.");

        T[,] newArray = new T[array.GetLength(1), array.GetLength(0)];

        int multipliedRowLength = array.GetLength(0);
        int multipliedColumnLength = array.GetLength(1);

        for (int x = 0; x < multipliedColumnLength; x++)
        {
            for (int y = 0; y < multipliedRowLength; y++)
            {
                newArray[x, multipliedRowLength - y - 1] = array[y, x];
            }
        }

        return newArray;
    }

}
