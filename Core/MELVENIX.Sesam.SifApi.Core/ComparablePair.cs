using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.Core;

/// <summary>Contains two types that can be compared to each other.</summary>
/// <remarks>Uses the Comparer class to compare the two values.</remarks>
/// <typeparam name="T">The type of the pairs to compare, e.g. int.</typeparam>
[Serializable]
public struct ComparablePair<T> : IComparable<ComparablePair<T>>, ICompareIndex
{
    /// <summary>Gets the first value.</summary>
    public T X { get; }

    /// <summary>Gets the second value.</summary>
    public T Y { get; }

    /// <summary>Creates a new instance of ComparablePair.</summary>
    public ComparablePair(T x, T y)
    {
        X = x;
        Y = y;
    }

    /// <summary>Implements the System.IComparable interface for ComparablePair.</summary>
    public int CompareTo(object obj)
    {
        // A pair ranks above any single index and below any triplet. Null and other types yield
        // -1, which keeps index < pair < triplet consistent with the other two types.
        if (obj is ComparableIndex<T>)
        {
            //The object is smaller than this instance.
            return 1;
        }

        //Handle comparison of same type of value.
        if (obj is ComparablePair<T>)
        {
            // Handle comparison for same type.
            return CompareTo((ComparablePair<T>)obj);
        }

        //The object is larger than this instance.
        if (obj is ComparableTriplet<T>)
        {
            return -1;
        }

        //Null case.
        return -1;
    }

    /// <inheritdoc cref="System.IComparable.CompareTo"/>
    int IComparable<ComparablePair<T>>.CompareTo(ComparablePair<T> other) => CompareTo(other);

    /// <inheritdoc cref="System.Object.Equals(System.Object)"/>
    public override bool Equals(object obj)
    {
        if (obj is null) return false;

        // Equality uses EqualityComparer<T> on both members, while ==, != and the ICompareIndex
        // methods use Comparer<T>.Default.
        return obj is ComparablePair<T> pair && EqualityComparer<T>.Default.Equals(X, pair.X) && EqualityComparer<T>.Default.Equals(Y, pair.Y);
    }

    /// <inheritdoc cref="System.Object.GetHashCode()"/>
    public override int GetHashCode()
    {
        // ReSharper disable NonReadonlyMemberInGetHashCode
        return EqualityComparer<T>.Default.GetHashCode(X) * 397 ^ EqualityComparer<T>.Default.GetHashCode(Y);
        // ReSharper restore NonReadonlyMemberInGetHashCode
    }

    /// <summary>Implements the comparison == operator logic for ComparablePairs.</summary>
    public static bool operator ==(ComparablePair<T> p1, ComparablePair<T> p2)
    {
        return IsEqualToTheOther(p1, p2);
    }

    /// <summary>Implements the comparison > operator logic for ComparablePairs.</summary>
    public static bool operator >(ComparablePair<T> p1, ComparablePair<T> p2)
    {
        return IsGreaterThanTheOther(p1, p2);
    }

    /// <summary>Implements the comparison >= operator logic for ComparablePairs.</summary>
    public static bool operator >=(ComparablePair<T> p1, ComparablePair<T> p2)
    {
        var isSmallerThanTheOther = IsSmallerThanTheOther(p1, p2);

        return !isSmallerThanTheOther;
    }

    /// <summary>Implements the comparison != operator logic for ComparablePairs.</summary>
    public static bool operator !=(ComparablePair<T> p1, ComparablePair<T> p2)
    {
        var isntEqualToTheOther = true;

        // This repeats the test in IsEqualToTheOther, so == and != stay exact negations of each
        // other.
        var xComparison = Comparer<T>.Default.Compare(p1.X, p2.X);
        var yComparison = Comparer<T>.Default.Compare(p1.Y, p2.Y);
        if (xComparison == 0 && yComparison == 0)
        {
            isntEqualToTheOther = false;
        }

        return isntEqualToTheOther;
    }

    /// <summary>Implements the comparison &lt; operator logic for ComparablePairs.</summary>
    public static bool operator <(ComparablePair<T> p1, ComparablePair<T> p2)
    {
        return IsSmallerThanTheOther(p1, p2);
    }

    /// <summary>Implements the comparison &lt;= operator logic for ComparablePairs.</summary>
    public static bool operator <=(ComparablePair<T> p1, ComparablePair<T> p2)
    {
        var isGreaterThanTheOther = IsGreaterThanTheOther(p1, p2);

        return !isGreaterThanTheOther;
    }

    /// <summary>Returns zero if the values are equal to each other, +1 if this instance is larger than
    /// the other value and -1 if this instance is smaller than the other value.</summary>
    public int CompareTo(ComparablePair<T> other)
    {
        // The order is lexicographic: X decides, and Y only breaks ties. For example, (1,9) <
        // (2,0) and (2,3) < (2,5). The result is always normalised to -1, 0 or 1, whatever
        // magnitude the comparer returns.
        var comparisonX = Comparer<T>.Default.Compare(X, other.X);
        var comparisonY = 0;

        if (comparisonX == 0)
        {
            var comparisonYAlone = Comparer<T>.Default.Compare(Y, other.Y);
            if (comparisonYAlone < 0)
            {
                comparisonY = -1;
            }
            else if (comparisonYAlone > 0)
            {
                comparisonY = 1;
            }
            else
            {
                comparisonY = 0;
            }
        }
        else if (comparisonX < 0)
        {
            comparisonY = -1;
        }
        else if (comparisonX > 0)
        {
            comparisonY = 1;
        }

        return comparisonY;
    }

    /// <inheritdoc cref="ICompareIndex.Equal"/>
    public bool Equal(ICompareIndex idx)
    {
        // An argument that is not a pair becomes default(ComparablePair<T>), that is (default,
        // default), so comparing against an index or a triplet measures against zero-like values.
        var point2 = idx is ComparablePair<T>
            ? (ComparablePair<T>)idx
            : default;

        return IsEqualToTheOther(this, point2);
    }

    /// <inheritdoc cref="ICompareIndex.NotEqual"/>
    public bool NotEqual(ICompareIndex idx)
    {
        var point2 = idx is ComparablePair<T>
            ? (ComparablePair<T>)idx
            : default;

        // point2 is boxed back to ICompareIndex here. Because it is a pair, Equal uses it
        // directly.
        var isEqualToTheOther = Equal(point2);

        return !isEqualToTheOther;
    }

    /// <inheritdoc cref="ICompareIndex.LessThan"/>
    public bool LessThan(ICompareIndex idx)
    {
        var point2 = idx is ComparablePair<T>
            ? (ComparablePair<T>)idx
            : default;

        var isSmallerThanTheOther = IsSmallerThanTheOther(this, point2);

        return isSmallerThanTheOther;
    }

    /// <inheritdoc cref="ICompareIndex.LessThanOrEqual"/>
    public bool LessThanOrEqual(ICompareIndex idx)
    {
        var point2 = idx is ComparablePair<T>
            ? (ComparablePair<T>)idx
            : default;

        var isGreaterThanTheOther = IsGreaterThanTheOther(this, point2);

        return !isGreaterThanTheOther;
    }

    /// <inheritdoc cref="ICompareIndex.GreaterThan"/>
    public bool GreaterThan(ICompareIndex idx)
    {
        var point2 = idx is ComparablePair<T>
            ? (ComparablePair<T>)idx
            : default;

        var isGreaterThanTheOther = IsGreaterThanTheOther(this, point2);

        return isGreaterThanTheOther;
    }

    /// <inheritdoc cref="ICompareIndex.GreaterThanOrEqual"/>
    public bool GreaterThanOrEqual(ICompareIndex idx)
    {
        var point2 = idx is ComparablePair<T>
            ? (ComparablePair<T>)idx
            : default;

        var isSmallerThanTheOther = IsSmallerThanTheOther(this, point2);

        return !isSmallerThanTheOther;
    }

    /// <summary>
    /// Shared by == and Equal, so the operator and the interface method cannot disagree.
    /// </summary>
    private static bool IsEqualToTheOther(ComparablePair<T> p1, ComparablePair<T> p2)
    {
        var isEqualToTheOther = false;

        var xComparison = Comparer<T>.Default.Compare(p1.X, p2.X);
        var yComparison = Comparer<T>.Default.Compare(p1.Y, p2.Y);
        if (xComparison == 0 && yComparison == 0)
        {
            isEqualToTheOther = true;
        }

        return isEqualToTheOther;
    }

    /// <summary>
    /// True when X is greater, or when X ties and Y is greater. For example, (2,1) &gt; (1,9) and
    /// (2,5) &gt; (2,3).
    /// </summary>
    private static bool IsGreaterThanTheOther(ComparablePair<T> p1, ComparablePair<T> p2)
    {
        var isGreaterThanTheOther = false;

        var xComparison = Comparer<T>.Default.Compare(p1.X, p2.X);
        if (xComparison == 0)
        {
            var yComparison = Comparer<T>.Default.Compare(p1.Y, p2.Y);
            if (yComparison > 0)
            {
                isGreaterThanTheOther = true;
            }
        }
        else if (xComparison > 0)
        {
            isGreaterThanTheOther = true;
        }

        return isGreaterThanTheOther;
    }

    /// <summary>
    /// Mirror of IsGreaterThanTheOther. &gt;= and GreaterThanOrEqual are defined as its negation.
    /// </summary>
    private static bool IsSmallerThanTheOther(ComparablePair<T> p1, ComparablePair<T> p2)
    {
        var isSmallerThanTheOther = false;

        var xComparison = Comparer<T>.Default.Compare(p1.X, p2.X);
        if (xComparison == 0)
        {
            var yComparison = Comparer<T>.Default.Compare(p1.Y, p2.Y);
            if (yComparison < 0)
            {
                isSmallerThanTheOther = true;
            }
        }
        else if (xComparison < 0)
        {
            isSmallerThanTheOther = true;
        }

        return isSmallerThanTheOther;
    }
}
