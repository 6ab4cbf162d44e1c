using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.Graph
{
    /// <summary>
    /// <para>
    /// Ordered pair type class.
    /// It extends System.IComparable and overloads
    /// the comparison operators.
    /// </para>
    /// </summary>
    /// <remarks>
    /// Ordering is done in the following way:
    /// (2,2) &lt; (3,2) &lt; (3,3)
    /// </remarks>

    public struct ComparablePair<T> : IComparable<ComparablePair<T>>
    {
        /// <summary>
        /// Mutable fields; changing X or Y after the pair is used as a sorted key breaks the
        /// ordering.
        /// </summary>
        private T _x, _y;

        /// <summary>
        /// Initialize the object.
        /// </summary>
        /// <param name="x"> x value.</param>
        /// <param name="y"> y value.</param>
        public ComparablePair(T x, T y)
        {
            _x = x;
            _y = y;
        }

        /// <summary>
        /// Get or set the x value of the pair.
        /// </summary>
        public T X
        {
            get { return _x; }
            set { _x = value; }
        }

        /// <summary>
        /// Get or set the y value of the pair.
        /// </summary>
        public T Y
        {
            get { return _y; }
            set { _y = value; }
        }

        /// <summary>
        /// Overloaded comparison operator.
        /// </summary>
        public static bool operator ==(ComparablePair<T> p1, ComparablePair<T> p2)
        {
            // Equality uses Comparer, not Equals, so it can disagree with Equals for types whose
            // comparison and equality differ.
            bool areEqual = false;

            var xCompare = Comparer<T>.Default.Compare(p1.X, p2.X);
            var yCompare = Comparer<T>.Default.Compare(p1.Y, p2.Y);

            if (xCompare == 0 && yCompare == 0)
            {
                areEqual = true;
            }

            return areEqual;
        }

        /// <summary>
        /// Overloaded comparison operator.
        /// </summary>
        /// <returns> Returns true if p1 greater than p2.</returns>
        public static bool operator >(ComparablePair<T> p1, ComparablePair<T> p2)
        {
            bool greater = false;

            // Lexicographic: X decides, Y only breaks ties, so (3,2) > (2,9).
            var comparison = Comparer<T>.Default.Compare(p1.X, p2.X);

            if (comparison == 0)
            {
                if (Comparer<T>.Default.Compare(p1.Y, p2.Y) > 0)
                {
                    greater = true;
                }
            }
            else if (comparison > 0)
            {
                greater = true;
            }

            return greater;
        }

        /// <summary>
        /// Overloaded comparison operator.
        /// </summary>
        /// <returns> Returns true if p1 greater or equal to p2.</returns>
        public static bool operator >=(ComparablePair<T> p1, ComparablePair<T> p2)
        {
            // Defined as not less than, which matches greater-or-equal only because the ordering
            // is total.
            bool greaterOrEqual = true;

            if (p1 < p2)
            {
                greaterOrEqual = false;
            }

            return greaterOrEqual;
        }

        /// <summary>
        /// Overloaded comparison operator.
        /// </summary>
        /// <returns> Returns true if p1 not equal to p2.</returns>
        public static bool operator !=(ComparablePair<T> p1, ComparablePair<T> p2)
        {
            bool notEqual = true;

            var xCompare = Comparer<T>.Default.Compare(p1.X, p2.X);
            var yCompare = Comparer<T>.Default.Compare(p1.Y, p2.Y);

            if (xCompare == 0 && yCompare == 0)
            {
                notEqual = false;
            }

            return notEqual;
        }

        /// <summary>
        /// Overloaded comparison operator.
        /// </summary>
        /// <returns> Returns true if p1 less than p2.</returns>
        public static bool operator <(ComparablePair<T> p1, ComparablePair<T> p2)
        {
            bool less = false;

            var comparison = Comparer<T>.Default.Compare(p1.X, p2.X);

            if (comparison == 0)
            {
                if (Comparer<T>.Default.Compare(p1.Y, p2.Y) < 0)
                {
                    less = true;
                }
            }
            else if (comparison < 0)
            {
                less = true;
            }

            return less;
        }

        /// <summary>
        /// Overloaded comparison operator.
        /// </summary>
        /// <returns> Returns true if p1 less or equal to p2.</returns>
        public static bool operator <=(ComparablePair<T> p1, ComparablePair<T> p2)
        {
            // Defined as not greater than, the mirror of >=.
            bool lessOrEqual = true;

            if (p1 > p2)
            {
                lessOrEqual = false;
            }

            return lessOrEqual;
        }

        /// <summary>
        /// Overloaded method from IComparable interface.
        /// </summary>
        /// <remarks>
        /// return -1 if this object is less than other object.
        /// return  0 if this object is equal to other object.
        /// return +1 if this object is greater than other object.
        /// </remarks>

        public int CompareTo(ComparablePair<T> other)
        {
            // Results are clamped to -1, 0 or +1 whatever magnitude the element comparer returns.
            var continueCompare = Comparer<T>.Default.Compare(_x, other.X);
            int comparison = 0;
            if (continueCompare == 0)
            {
                var comparison1 = Comparer<T>.Default.Compare(_y,other.Y);
                if (comparison1 < 0)
                {
                    comparison = -1;
                }
                else  if (comparison1 > 0)
                {
                    comparison = 1;
                }
            }
            else if (continueCompare < 0)
            {
                comparison = -1;
            }
            else if (continueCompare > 0)
            {
                comparison = 1;
            }

            return comparison;
        }

        /// <summary>
        /// Falls back to value-type field equality, not the Comparer used by == and !=.
        /// </summary>
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        int IComparable<ComparablePair<T>>.CompareTo(ComparablePair<T> other)
        {
            return CompareTo(other);
        }
    }
}
