/*
 * Compares two lists element by element, in order, using IEquatable<T>.Equals. Two null lists
 * count as equal; a single null list does not.
 */
using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.Json
{
    public static class CollectionComparer
    {
        public static bool SequenceEquals<T>(List<T> a, List<T> b) where T : IEquatable<T>
        {
            if (a == null && b == null)
            {
                return true;
            }

            if (a == null || b == null)
            {
                return false;
            }

            if (a.Count != b.Count)
            {
                return false;
            }

            for (int i = 0; i < a.Count; i++)
            {
                // Stops at the first mismatch, so [1,2] against [1,3] returns false at i = 1.
                if (!a[i].Equals(b[i]))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
