/*
 * Finds the zero-based position of the first element that matches the predicate and stops there,
 * or returns -1 if none match. For example, {3, 5, 7} with x > 4 gives 1.
 */
using System;
using System.Collections.Generic;

namespace GALDALOR.Sesam.Commons.IO;

public static class EnumerableExtensions
{
    public static int FindIndex<T>(this IEnumerable<T> collection, Predicate<T> predicate)
    {
        var index = 0;
        foreach (var e in collection)
        {
            if (predicate(e))
                return index;
            index++;
        }
        return -1;
    }
}
