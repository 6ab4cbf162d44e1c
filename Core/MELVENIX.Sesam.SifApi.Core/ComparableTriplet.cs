using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.Core;

/// <summary>A class for comparable triplets, i.e. a class that holds three comparable values.</summary>
/// <remarks>This class will utilies the Comparer-class to compare the individual values. If the value-type
/// can't be null, then it will use its own default constructor rather than the Comparers.</remarks>
/// <typeparam name="T">The type of the triplets. </typeparam>
public readonly struct ComparableTriplet<T> : IComparable<ComparableTriplet<T>>, ICompareIndex
{
    /// <summary>Gets the first value.</summary>
    public T X { get; }

    /// <summary>Gets the second value.</summary>
    public T Y { get; }

    /// <summary>Gets the third value.</summary>
    public T Z { get; }

    /// <summary>Gets the pair of Y and Z, i.e Y, Z.</summary>
    public ComparablePair<T> PairYZ { get; }

    /// <summary>Creates a new instance of the ComparableTriplets.</summary>
    public ComparableTriplet(T x, T y, T z)
    {
        X = x;
        Y = y;
        Z = z;
        // The Y/Z pair is built once at construction so that, after an X tie, comparisons reuse
        // the pair's lexicographic rules. The struct is readonly, so PairYZ cannot drift from Y
        // and Z.
        PairYZ = new ComparablePair<T>(y, z);
    }

    /// <summary>Implements the System.IComparable interface for ComparablesTriplets.</summary>
    /// <param name="obj"> The object to be compared against.</param>
    /// <returns> 0 if object and this instance has the same value, 1 if this instance is larger than the object and -1 it is smaller.</returns>
    public int CompareTo(object obj)
    {
        // A triplet ranks above both single indexes and pairs. Null and other types yield -1.
        if (obj is ComparableIndex<T>)
        {
            // The object is smaller than this instance.
            return 1;
        }

        //The object is smaller then this instance.
        if (obj is ComparablePair<T>)
        {
            return 1;
        }

        //Handle case when objects are of the same type.
        if (obj is ComparableTriplet<T>)
        {
            ComparableTriplet<T> other = (ComparableTriplet<T>)obj;
            return CompareTo(other);
        }

        //Null case.
        return -1;
    }

    /// <inheritdoc cref="System.IComparable.CompareTo"/>
    int IComparable<ComparableTriplet<T>>.CompareTo(ComparableTriplet<T> other) => CompareTo(other);

    /// <inheritdoc cref="System.Object.Equals(System.Object)"/>
    public override bool Equals(object obj)
    {
        if (obj is null) return false;

        if (obj is ComparableTriplet<T> other)
        {
            // This uses T's own Equals, while the operators go through Comparer<T>.Default.
            return EqualityComparer<T>.Default.Equals(X, other.X) && EqualityComparer<T>.Default.Equals(Y, other.Y) && EqualityComparer<T>.Default.Equals(Z, other.Z);
        }

        return false;
    }

    /// <inheritdoc cref="System.Object.GetHashCode()"/>
    public override int GetHashCode()
    {
        // ReSharper disable NonReadonlyMemberInGetHashCode
        return ((PairYZ.GetHashCode() * 397 ^ EqualityComparer<T>.Default.GetHashCode(X)) * 397 ^ EqualityComparer<T>.Default.GetHashCode(Y)) * 397 ^
               EqualityComparer<T>.Default.GetHashCode(Z);
        // ReSharper restore NonReadonlyMemberInGetHashCode
    }

    /// <inheritdoc cref="System.Object.ToString()"/>
    public override string ToString()
    {
        // Gives, for example, "1, 2, 3" for the triplet (1,2,3).
        return X + ", " + Y + ", " + Z;
    }

    /// <summary>Implements comparison == operator logic for ComparableTriplets.</summary>
    public static bool operator ==(ComparableTriplet<T> p1, ComparableTriplet<T> p2)
    {
        return IsEqualToTheOther(p1, p2);
    }

    /// <summary>Implements comparison > operator logic for ComparableTriplets.</summary>
    public static bool operator >(ComparableTriplet<T> p1, ComparableTriplet<T> p2)
    {
        return IsGreaterThanTheOther(p1, p2);
    }

    /// <summary>Implements comparison >= operator logic for ComparableTriplets.</summary>
    public static bool operator >=(ComparableTriplet<T> p1, ComparableTriplet<T> p2)
    {
        var isSmallerThanTheOther = IsSmallerThanTheOther(p1, p2);

        return !isSmallerThanTheOther;
    }

    /// <summary>Implements comparison != operator logic for ComparableTriplets.</summary>
    public static bool operator !=(ComparableTriplet<T> p1, ComparableTriplet<T> p2)
    {
        var isEqualToTheOther = IsEqualToTheOther(p1, p2);

        return !isEqualToTheOther;
    }

    /// <summary>Implements comparison &lt; operator logic for ComparableTriplets.</summary>
    public static bool operator <(ComparableTriplet<T> p1, ComparableTriplet<T> p2)
    {
        return IsSmallerThanTheOther(p1, p2);
    }

    /// <summary>Implements comparison &lt;= operator logic for ComparableTriplets.</summary>
    public static bool operator <=(ComparableTriplet<T> p1, ComparableTriplet<T> p2)
    {
        var isGreaterThanTheOther = IsGreaterThanTheOther(p1, p2);

        return !isGreaterThanTheOther;
    }

    /// <summary>Returns zero if the values are equal to each other, +1 if this instance is larger than
    /// the other value and -1 if this instance is smaller than the other value.</summary>
    public int CompareTo(ComparableTriplet<T> other)
    {
        // The order is lexicographic over X, then Y, then Z. For example, (1,5,5) < (2,0,0) and
        // (2,1,9) < (2,2,0).
        var comparisonX = Comparer<T>.Default.Compare(X, other.X);
        if (comparisonX > 0)
        {
            //this instance is larger than the other one.
            return 1;
        }

        if (comparisonX < 0)
        {
            //this instance is smaller than the other one.
            return -1;
        }

        // When X ties, the result comes from the Y/Z pair and is already normalised to -1, 0 or 1.
        return PairYZ.CompareTo(other.PairYZ);
    }

    /// <inheritdoc cref="ICompareIndex.Equal"/>
    public bool Equal(ICompareIndex idx)
    {
        // An argument that is not a triplet becomes default(ComparableTriplet<T>), whose members,
        // including PairYZ, all hold default values.
        var other = idx is ComparableTriplet<T>
            ? (ComparableTriplet<T>)idx
            : default;

        var isEqualToTheOther = IsEqualToTheOther(this, other);

        return isEqualToTheOther;
    }

    /// <inheritdoc cref="ICompareIndex.NotEqual"/>
    public bool NotEqual(ICompareIndex idx)
    {
        var other = idx is ComparableTriplet<T>
            ? (ComparableTriplet<T>)idx
            : default;

        var isEqualToTheOther = IsEqualToTheOther(this, other);

        return !isEqualToTheOther;
    }

    /// <inheritdoc cref="ICompareIndex.LessThan"/>
    public bool LessThan(ICompareIndex idx)
    {
        var other = idx is ComparableTriplet<T>
            ? (ComparableTriplet<T>)idx
            : default;

        var isSmallerThanTheOther = IsSmallerThanTheOther(this, other);

        return isSmallerThanTheOther;
    }

    /// <inheritdoc cref="ICompareIndex.LessThanOrEqual"/>
    public bool LessThanOrEqual(ICompareIndex idx)
    {
        var other = idx is ComparableTriplet<T>
            ? (ComparableTriplet<T>)idx
            : default;

        var isGreaterThanTheOther = IsGreaterThanTheOther(this, other);

        return !isGreaterThanTheOther;
    }

    /// <inheritdoc cref="ICompareIndex.GreaterThan"/>
    public bool GreaterThan(ICompareIndex idx)
    {
        // Defined as the negation of <=, so it shares that method's default substitution for other
        // index kinds.
        return !LessThanOrEqual(idx);
    }

    /// <inheritdoc cref="ICompareIndex.GreaterThanOrEqual"/>
    public bool GreaterThanOrEqual(ICompareIndex idx)
    {
        return !LessThan(idx);
    }

    private static bool IsEqualToTheOther(ComparableTriplet<T> p1, ComparableTriplet<T> p2)
    {
        var isEqualToTheOther = false;

        var comparisonX = Comparer<T>.Default.Compare(p1.X, p2.X);
        var comparisonY = Comparer<T>.Default.Compare(p1.Y, p2.Y);
        var comparisonZ = Comparer<T>.Default.Compare(p1.Z, p2.Z);
        if (comparisonX == 0 && comparisonY == 0 && comparisonZ == 0)
        {
            isEqualToTheOther = true;
        }

        return isEqualToTheOther;
    }

    private static bool IsGreaterThanTheOther(ComparableTriplet<T> p1, ComparableTriplet<T> p2)
    {
        var isGreaterThanTheOther = false;

        var comparisonX = Comparer<T>.Default.Compare(p1.X, p2.X);
        if (comparisonX == 0)
        {
            // On an X tie, the pairs decide. PairYZ is passed as ICompareIndex, and the pair
            // recognises it as its own type.
            return p1.PairYZ.GreaterThan(p2.PairYZ);
        }

        if (comparisonX > 0)
        {
            isGreaterThanTheOther = true;
        }

        return isGreaterThanTheOther;
    }

    private static bool IsSmallerThanTheOther(ComparableTriplet<T> p1, ComparableTriplet<T> p2)
    {
        var isSmallerThanTheOther = false;

        var comparisonX = Comparer<T>.Default.Compare(p1.X, p2.X);
        if (comparisonX == 0)
        {
            // On an X tie, the Y/Z pair decides, just as in IsGreaterThanTheOther.
            return p1.PairYZ.LessThan(p2.PairYZ);
        }

        if (comparisonX < 0)
        {
            isSmallerThanTheOther = true;
        }

        return isSmallerThanTheOther;
    }
}
