/*
 * Provides element-by-element equality checks for one- and two-dimensional arrays, comparing sizes
 * first and then each pair of elements with Equals.
 */
using System.Linq;

namespace System;

public static class Extentions
{
    /// <summary>
    /// Compare by value
    /// </summary>
    /// <param name="firstArray"></param>
    /// <param name="secondArray"></param>
    public static bool CompareByValue<T>(this T[] firstArray, T[] secondArray)
    {
        // The length check runs first so indexing into secondArray stays in range; a null element
        // in firstArray makes the Equals call throw.
        return firstArray.Length == secondArray.Length && !firstArray.Where((t, i) => !firstArray.GetValue(i).Equals(secondArray.GetValue(i))).Any();
    }

    /// <summary>
    /// Compare by value
    /// </summary>
    /// <param name="firstArray"></param>
    /// <param name="secondArray"></param>
    public static bool CompareByValue<T>(this T[,] firstArray, T[,] secondArray)
    {
        // Both dimensions must match, so a 2x3 and a 3x2 array return false even though each holds
        // six elements.
        if (firstArray.GetLength(0) == secondArray.GetLength(0) && firstArray.GetLength(1) == secondArray.GetLength(1))
        {
            for (var i = 0; i < firstArray.GetLength(0); i++)
            {
                for (var j = 0; j < firstArray.GetLength(1); j++)
                {
                    if (!firstArray.GetValue(i, j).Equals(secondArray.GetValue(i, j)))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        return false;
    }   
}
