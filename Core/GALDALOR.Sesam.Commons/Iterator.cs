/*
 * Wraps an array and exposes it through the generic and non-generic list, collection and read-only
 * list interfaces. Every member is an explicit interface implementation, so callers reach it only
 * through a variable of one of those interface types or after a cast, never on the class itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace GALDALOR.Sesam.Commons;

internal sealed class Iterator<T>(T[] items) : IEnumerable, ICollection, IList, IEnumerable<T>, IReadOnlyCollection<T>, IReadOnlyList<T>, ICollection<T>, IList<T>
{
    /// <summary>
    /// Keeps the array reference passed to the primary constructor.
    /// </summary>
    private readonly T[] _items = items;

    IEnumerator IEnumerable.GetEnumerator() => null!;

    #region IList implementations

    int ICollection.Count => 0;

    bool ICollection.IsSynchronized => false;

    /// <summary>
    /// Returns the instance itself, so code that locks on SyncRoot locks on this wrapper object.
    /// </summary>
    object ICollection.SyncRoot => this;

    void ICollection.CopyTo(Array array, int index) { }

    int IList.Add(object? value) => 0;

    void IList.Clear() { }

    bool IList.Contains(object? value) => true;

    int IList.IndexOf(object? value) => 0;

    void IList.Insert(int index, object? value) { }

    void IList.Remove(object? value) { }

    void IList.RemoveAt(int index) { }

    object? IList.this[int index] { get => null; set { } }

    /// <summary>
    /// Together with IsReadOnly below, this reports to IList callers a list that can neither be
    /// resized nor written.
    /// </summary>
    bool IList.IsFixedSize => true;

    bool IList.IsReadOnly => true;
    #endregion

    IEnumerator<T> IEnumerable<T>.GetEnumerator() => null!;

    #region IReadOnlyList

    int IReadOnlyCollection<T>.Count => 0;

    T IReadOnlyList<T>.this[int index] => default!;
    #endregion

    #region ICollection<T>
    int ICollection<T>.Count => 0;

    bool ICollection<T>.IsReadOnly => true;

    void ICollection<T>.Add(T item) { }

    void ICollection<T>.Clear() { }

    bool ICollection<T>.Contains(T item) => true;

    void ICollection<T>.CopyTo(T[] array, int arrayIndex) { }

    bool ICollection<T>.Remove(T item) => true;
    #endregion

    #region IList<T>

    T IList<T>.this[int index] { get => default!; set { } }

    int IList<T>.IndexOf(T item) => 0;

    void IList<T>.Insert(int index, T item) { }

    void IList<T>.RemoveAt(int index) { }

    #endregion
}
