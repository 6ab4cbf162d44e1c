using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.Core;
/// <summary>
/// A comparable index type with one value.
/// </summary>
/// <typeparam name="T">The value type.</typeparam>
public struct ComparableIndex<T> : IComparable<ComparableIndex<T>>, ICompareIndex
{
    /// <summary>Gets the base value.</summary>
    public T X { get; }

    /// <summary>Creates a new instance of ComparableIndex.</summary>
    public ComparableIndex(T x)
    {
        X = x;
    }

    /// <summary>Implements the System.IComparable interface for ComparableIndex.</summary>
    public int CompareTo(object obj)
    {
        //Handle comparison of same type of value.
        if (obj is ComparableIndex<T>)
        {
            // Same-type comparison orders by X alone, using Comparer<T>.Default.
            ComparableIndex<T> p = (ComparableIndex<T>)obj;
            return CompareTo(p);
        }

        //Shorter pair shall case comparer to return -1, see description of Array.Sort.
        //See https://msdn.microsoft.com/en-us/library/y1yzkf99(v=vs.110).aspx
        //And http://stackoverflow.com/a/1941112 for additional info on sorting and inheriting from ICompare
        if (obj is ComparablePair<T>)
        {
            //The object is larger then this instance.
            return -1;
        }

        //Shorter triplet shall case comparer to return -1, see description of Array.Sort. Same as for pair.
        if (obj is ComparableTriplet<T>)
        {
            // A single index sorts before any pair or triplet of the same T. Null and unrelated
            // objects also yield -1, so across mixed keys the order is index < pair < triplet.
            return -1;
        }

        //Null case.
        return -1;
    }

    /// <inheritdoc cref="System.IComparable.CompareTo"/>
    int IComparable<ComparableIndex<T>>.CompareTo(ComparableIndex<T> other) => CompareTo(other);

    /// <inheritdoc cref="System.Object.Equals(System.Object)"/>
    public override bool Equals(object obj)
    {
        if (obj is null) return false;

        // Equality needs the exact same runtime type, so an index never equals a pair or triplet
        // with the same X. It uses EqualityComparer<T> while the operators use Comparer<T>, and
        // the two agree only when T's Equals and CompareTo agree.
        return obj.GetType() == GetType() && EqualityComparer<T>.Default.Equals(X, ((ComparableIndex<T>)obj).X);
    }

    /// <inheritdoc cref="System.Object.GetHashCode()"/>
    public override int GetHashCode()
    {
        // ReSharper disable once NonReadonlyMemberInGetHashCode
        return EqualityComparer<T>.Default.GetHashCode(X);
    }

    /// <summary>Implements the comparison == operator logic for ComparableIndex.</summary>
    public static bool operator ==(ComparableIndex<T> p1, ComparableIndex<T> p2)
    {
        // == is decided by ordering, so two values that sort as equal count as equal here.
        return Comparer<T>.Default.Compare(p1.X, p2.X) == 0;
    }

    /// <summary>Implements the comparison != operator logic for ComparableIndex.</summary>
    public static bool operator !=(ComparableIndex<T> p1, ComparableIndex<T> p2)
    {
        return !(p1 == p2);
    }

    /// <summary>Implements the comparison > operator logic for ComparableIndex.</summary>
    public static bool operator >(ComparableIndex<T> p1, ComparableIndex<T> p2)
    {
        return Comparer<T>.Default.Compare(p1.X, p2.X) > 0;
    }

    /// <summary>Implements the comparison &lt; operator logic for ComparableIndex.</summary>
    public static bool operator <(ComparableIndex<T> p1, ComparableIndex<T> p2)
    {
        return Comparer<T>.Default.Compare(p1.X, p2.X) < 0;
    }

    /// <summary>Returns zero if the values are equal to each other, +1 if this instance is larger than
    /// the other value and -1 if this instance is smaller than the other value.</summary>
    public int CompareTo(ComparableIndex<T> other)
    {
        return Comparer<T>.Default.Compare(X, other.X);
    }

    /// <summary>Implements the comparison &lt;= operator logic for ComparableIndex.</summary>
    public static bool operator <=(ComparableIndex<T> p1, ComparableIndex<T> p2)
    {
        // <= is defined as "not greater", so it matches < together with == only when Comparer<T>
        // gives a total order.
        return !(p1 > p2);
    }

    /// <summary>Implements the comparison >= operator logic for ComparableIndex.</summary>
    public static bool operator >=(ComparableIndex<T> p1, ComparableIndex<T> p2)
    {
        return !(p1 < p2);
    }

    /// <inheritdoc cref="ICompareIndex.Equal"/>
    public bool Equal(ICompareIndex idx)
    {
        // Any argument that is not a ComparableIndex<T> (a pair, a triplet or null) is replaced by
        // default(ComparableIndex<T>). The comparison then runs against a default X, for example 0
        // when T is int.
        ComparableIndex<T> p2 = idx is ComparableIndex<T>
            ? (ComparableIndex<T>)idx
            : default;

        return Comparer<T>.Default.Compare(X, p2.X) == 0;
    }

    /// <inheritdoc cref="ICompareIndex.NotEqual"/>
    public bool NotEqual(ICompareIndex idx)
    {
        ComparableIndex<T> p2 = idx is ComparableIndex<T>
            ? (ComparableIndex<T>)idx
            : default;

        return Comparer<T>.Default.Compare(X, p2.X) != 0;
    }

    /// <inheritdoc cref="ICompareIndex.LessThan"/>
    public bool LessThan(ICompareIndex idx)
    {
        ComparableIndex<T> idx2 = idx is ComparableIndex<T>
            ? (ComparableIndex<T>)idx
            : default;

        return Comparer<T>.Default.Compare(X, idx2.X) < 0;
    }

    /// <inheritdoc cref="ICompareIndex.LessThanOrEqual"/>
    public bool LessThanOrEqual(ICompareIndex idx)
    {
        // Built on GreaterThan, so it inherits the same default substitution for other index
        // kinds.
        return !GreaterThan(idx);
    }

    /// <inheritdoc cref="ICompareIndex.GreaterThan"/>
    public bool GreaterThan(ICompareIndex idx)
    {
        ComparableIndex<T> idx2 = idx is ComparableIndex<T>
            ? (ComparableIndex<T>)idx
            : default;

        return Comparer<T>.Default.Compare(X, idx2.X) > 0;
    }

    /// <inheritdoc cref="ICompareIndex.GreaterThanOrEqual"/>
    public bool GreaterThanOrEqual(ICompareIndex idx)
    {
        return !LessThan(idx);
    }
}
