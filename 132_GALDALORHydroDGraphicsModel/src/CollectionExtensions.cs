/*
 * Declares internal generic extensions: GetCombinations, taking a count n, and SubListIndex, which
 * returns an int position for a sublist.
 */
using System.Collections.Generic;

namespace GALDALOR.HydroD.GraphicsModel;

internal static class CollectionExtensions
{
    internal static IEnumerable<IEnumerable<T>> GetCombinations<T>(this IEnumerable<T> elements, int n) => null!;

    internal static int SubListIndex<T>(this IList<T> list, IList<T> sublist) => 0;
}
