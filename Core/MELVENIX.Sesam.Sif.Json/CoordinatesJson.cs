using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace MELVENIX.Sesam.Sif.Json
{
    /// <summary>
    /// X, Y and Z coordinates.
    /// </summary>
    public class CoordinatesJson : IEquatable<CoordinatesJson>
    {
        [Required]
        public double X { get; init; }

        [Required]
        public double Y { get; init; }

        [Required]
        public double Z { get; init; }

        /// <summary>
        /// Uses the current culture for the numbers, unlike the invariant-culture dumps elsewhere.
        /// </summary>
        public static string ToString(CoordinatesJson thisOne)
        {
            string s = string.Empty;
            s += $"   X = " + thisOne.X.ToString();
            s += $",   Y = " + thisOne.Y.ToString();
            s += $",   Z = " + thisOne.Z.ToString();
            return s;
        }
        public bool Equals(CoordinatesJson other)
        {
            if (other == null) return false;

            if (!Compare(X, other.X)) return false;
            if (!Compare(Y, other.Y)) return false;
            if (!Compare(Z, other.Z)) return false;
            return true;
        }
        public override bool Equals(object obj) => Equals(obj as CoordinatesJson);

        public override int GetHashCode() => (X, Y, Z).GetHashCode();
        


        /// <summary>
        /// A null first argument gives false, even when both are null.
        /// </summary>
        public static bool AreEqual(CoordinatesJson thisOne, CoordinatesJson other)
        {
            if (thisOne == null)
                return false;

            return thisOne.Equals(other);
        }

        /// <summary>
        /// Relative comparison: |x - y| / |x| must not exceed tolerance. When either value is zero
        /// the pair counts as equal only if both are zero. For example, x = 0 and y = 5 fail.
        /// </summary>
        static bool Compare(double x, double y, double tolerance = 1e-15)
        {
            if (Math.Abs(x) > 0 && Math.Abs(y) > 0)
            {
                if (Math.Abs((x - y) / x) > tolerance) return false;
            }
            else if ((x == 0) != (y == 0)) return false;

            return true;
        }
    }


    /// <summary>
    /// Compares two collections
    /// </summary>
    public static class CompareVector
    {
        /// <summary>
        /// Compares collection content using SequenceEqual
        /// </summary>
        public static bool Compare<T>( List<T> aVec, List<T> bVec)
        {
            // Both lists must be non-null; Count is read directly. Order matters, and elements are
            // compared with their own Equals.
            if (aVec.Count != bVec.Count) return false;

            return System.Linq.Enumerable.SequenceEqual(aVec, bVec);
        }
    }
}
