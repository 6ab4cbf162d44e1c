using System;
using System.Collections;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.FiniteElement;

/// <summary>
/// This class provides a lightweight SortedDictionary<long, long>
/// </summary>
/// <remarks>This class saves more than 60% compared to SortedDictionary<long, long></remarks>
public class FiniteElementRangeIterator : IDisposable
{
    /// <summary>
    /// This constructor provides a dictionary with range from 1 to count inclusive
    /// </summary>
    /// <param name="count">Maximum value allowed for the entries in reqnItems</param> 
    public FiniteElementRangeIterator(long count)
    {
        // Stands for the keys 1 to count, each mapped to itself, without storing any entries. Zero
        // or a negative count gives an empty range.
        Count = count;
    }

    /// <summary>
    /// This method provides a range enumerator for a given item defined for the FiniteElementRangeIterator class
    /// </summary>
    /// <returns>range enumerator</returns>
    public virtual IEnumerator GetEnumerator()
    {
        return new RangeIterator(this);
    }

    internal class RangeIterator(FiniteElementRangeIterator ic) : IEnumerator
    {
        private readonly FiniteElementRangeIterator _itemCollection = ic;
        private long _index;

        public bool MoveNext()
        {
            // Enumeration yields 1 to Count as boxed longs. For Count 3 it yields 1, 2, 3.
            _index++;
            if (_index <= _itemCollection.Count)
            {
                return true;
            }
            // Returning false resets the index to 0, so the same enumerator starts again from 1 on
            // the next MoveNext.
            _index = 0;
            return false;
        }

        /// <summary>
        /// Current is 0 before the first MoveNext and after the end.
        /// </summary>
        public object Current => _index;

        public void Reset()
        {
            _index = 0;
        }
    }

    /// <summary>
    /// This method resets (clears) the range
    /// </summary>
    public void Clear()
    {
        // Only sets Count to zero; enumerators already created see the new Count on their next
        // step.
        Count = 0;
    }

    /// <summary>
    /// Retrieves the dictionary value for the given key.
    /// </summary>
    /// <param name="key">Key</param>
    /// <param name="value">Sort key</param>
    /// <returns>Returns true if the argument is found in the key range.</returns>
    public bool TryGetValue(long key, out long value)
    {
        // The value always equals the key; keys outside 1 to Count give false and 0.
        if (0 < key && key <= Count)
        {
            value = key;
            return true;
        }
        value = 0;
        return false;
    }

    /// <summary>
    /// The method controls if the given key has a value
    /// </summary>
    /// <param name="key">The dictionary entry value</param>
    /// <returns>Returns true if the argument is found in the key range.</returns>
    public bool ContainsKey(long key)
    {
        if (0 < key && key <= Count)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Num
    /// </summary>
    public long Count { get; private set; }

    /// <summary>
    /// Disposes the current instance.
    /// </summary>
    public void Dispose()
    {
        // Dispose empties the range; the instance can still be used afterwards as an empty range.
        Clear();
    }
}
