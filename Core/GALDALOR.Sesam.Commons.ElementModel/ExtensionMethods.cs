/*
 * Declares internal extension helpers: AddOrSet puts an item at an index of a generic list, and
 * Scale takes length and density factors for a MassMatrix.
 */
using System;
using System.Collections.Generic;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    internal static class ExtensionMethods
    {
        internal static void AddOrSet<T>(this List<T> list, T o, int index)
        {
        }

        public static void Scale(this MassMatrix massMatrix, Double lengthScaleFactor, Double densityScaleFactor)
        {
        }
    }
}
