using System;
using System.Collections.Generic;
using System.Linq;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    /// <summary>
    /// Additional methods for Linq.
    /// </summary>
    public static class LinqExtensions
    {
        /// <summary>
        /// Filters out null items from a sequence.
        /// </summary>
        /// <typeparam name="T">Element type in both the source and output sequences. This must be a reference type.</typeparam>
        /// <param name="sequence">Source sequence.</param>
        /// <returns>
        /// The sequence of elements excluding null items.
        /// </returns>
        public static IEnumerable<T> ConcatNull<T>(this IEnumerable<T> sequence) where T : class
        {
            // Lazy: the sequence is read only when the result is enumerated, and a null sequence
            // throws then.
            foreach (var item in sequence)
            {
                if (item != null)
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Compares items by a selected key, e.g. two records with equal ids count as equal.
        /// </summary>
        private class DelegateComparer<T, TIdentity> : IEqualityComparer<T>
        {
            private readonly Func<T, TIdentity> identitySelector;

            public DelegateComparer(Func<T, TIdentity> identitySelector)
            {
                this.identitySelector = identitySelector;
            }

            public bool Equals(T x, T y)
            {
                // Static object.Equals, so two null keys are equal and one null key is unequal.
                return Equals(identitySelector(x), identitySelector(y));
            }

            public int GetHashCode(T obj)
            {
                // A null key throws here.
                return identitySelector(obj).GetHashCode();
            }
        }
    }
}
