using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace GALDALOR.Sesam.Commons.ApplicationCore
{
    /// <summary>
    /// Useful extensions for <see cref="IEnumerable{T}" />
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        ///     Performs the actiton on all the elements in the enumerable.
        /// </summary>
        /// <typeparam name="T">Type of enumerable elements</typeparam>
        /// <param name="enumeration">Enumerable</param>
        /// <param name="action">Action to perform on the all elements</param>
        public static void ForEach<T>(this IEnumerable<T> enumeration, Action<T> action)
        {
            // Runs immediately, unlike deferred LINQ. A null enumeration throws
            // NullReferenceException.
            foreach (var item in enumeration)
            {
                action(item);
            }
        }

        public static IEnumerable<T> GetEmptySequence<T>()
        {
            yield break;
        }

        /// <summary>
        /// Check weather the enumerable is null or empty 
        /// </summary>
        /// <typeparam name="T">Type of the Enumeration</typeparam>
        /// <param name="enumerable">Enumerable</param>
        /// <returns>true if the enumerable is null or empty, false otherwise</returns>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> enumerable)
        {
            // Any() starts enumerating, so a lazy sequence with side effects runs them again on
            // the next enumeration.
            return enumerable == null || !enumerable.Any();
        }

        /// <summary>
        /// Converts a source sequence into a <see cref="ReadOnlyCollection{T}" />.
        /// </summary>
        /// <typeparam name="T">Type of data in the collection</typeparam>
        /// <param name="enumeration">Enumerable</param>
        /// <returns>ReadOnlyCollection</returns>
        public static ReadOnlyCollection<T> ToReadOnlyCollection<T>(this IEnumerable<T> enumeration)
        {
            // ToArray copies, so later changes to the source do not show in the returned
            // collection.
            return new ReadOnlyCollection<T>(enumeration.ToArray());
        }

        /// <summary>
        /// Returns the single element of a sequence.
        /// </summary>
        /// <typeparam name="TSource">Type that extension is used in.</typeparam>
        /// <param name="source">Source Enumeration.</param>
        /// <returns>A TSource or default(TSource) if there is none or more than one element.</returns>
        public static TSource ExactlyOneOrDefault<TSource>(this IEnumerable<TSource> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            
            // Take(2) stops after a second element, so infinite sequences are safe. Zero and more
            // than one both give default, which cannot be told apart from a single default
            // element.
            var temp = source.Take(2).ToArray();
            return temp.Length == 1 ? temp[0] : default(TSource);
        }
    }
}
