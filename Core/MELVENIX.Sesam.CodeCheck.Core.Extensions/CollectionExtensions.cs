/*
 * Enumerable helpers that yield the n-element combinations of a sequence in input order, and pick
 * the element that scores lowest or highest under a function.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELVENIX.Sesam.CodeCheck.Core.Extensions
{
    internal static class CollectionExtensions
    {
        public static IEnumerable<IEnumerable<T>> GetCombinations<T>(this IEnumerable<T> elements, int n)
        {
            var elementArray = elements.ToArray();
            // Each element i is joined with the combinations of n-1 drawn from the elements after
            // it, so {a,b,c} with n=2 gives ab, ac, bc. An n above the count yields nothing.
            return n == 0 ? new[] { Array.Empty<T>() } :
                elementArray.SelectMany((e, i) => elementArray.Skip(i + 1).GetCombinations(n - 1).Select(c => new[] { e }.Concat(c)));
        }

        public static T? FindMinimum<T>(this IEnumerable<T> elements, Func<T, double> function)
        {
            var minValue = double.PositiveInfinity;
            T? minElement = default;
            foreach (var element in elements)
            {
                var value = function(element);
                // The strict comparison keeps the first of tied elements, and a NaN score never
                // wins, so empty or all-NaN input returns default.
                if (value < minValue)
                {
                    minValue = value;
                    minElement = element;
                }
            }

            return minElement;
        }


        public static T? FindMaximum<T>(this IEnumerable<T> elements, Func<T, double> function)
        {
            var maxValue = double.NegativeInfinity;
            T? maxElement = default;
            foreach (var element in elements)
            {
                var value = function(element);
                // Same tie and NaN rules as FindMinimum.
                if (value > maxValue)
                {
                    maxValue = value;
                    maxElement = element;
                }
            }

            return maxElement;

        }
    }
}
