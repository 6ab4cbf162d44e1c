using System;
using System.Collections.Generic;
using System.Linq;

namespace GALDALOR.Sesam.Commons.ApplicationCore
{
    public static class ListExtensions
    {
        /// <summary>
        /// Removes given items from the list.
        /// </summary>
        /// <typeparam name="T">Type of objects to be removed</typeparam>
        /// <param name="list">List containing objects</param>
        /// <param name="items">Items to be removed</param>
        public static void Remove<T>(this IList<T> list, IList<T> items)
        {
            foreach (var vertex in items)
            {
                // IList.Remove removes only the first equal element, so each entry in items
                // removes one occurrence.
                list.Remove(vertex);
            }
        }

        /// <summary>
        /// Removes items from the list based on criteria.
        /// </summary>
        /// <typeparam name="T">Type of objects to be removed.</typeparam>
        /// <param name="list">List containing objects</param>
        /// <param name="predicate">Condition for items to be removed.</param>
        public static void RemoveWhere<T>(this IList<T> list, Func<T, bool> predicate)
        {
            // Matches are copied first so the list is not changed while being enumerated. Each
            // match then removes one equal element, so all matching copies go.
            var filteredList = list.Where(predicate).ToList();
            list.Remove(filteredList);
        }

        public static IEnumerable<TSource> Concat<TSource>(this IEnumerable<TSource> first, params TSource[] second)
        {
            return Enumerable.Concat(first, second);
        }
    }
}
