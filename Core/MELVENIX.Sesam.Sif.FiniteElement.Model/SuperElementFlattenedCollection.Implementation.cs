/*
 * Presents a set of global IDs as an IFiniteElementCollection whose items are the IDs themselves.
 * The constructor drops duplicates into a hash set for lookups, then copies them into a sorted
 * list for Count and enumeration. The two must stay in step, which Clear and Dispose keep by
 * emptying both. For input 5, 2, 5 the set is {2, 5}, Count is 2, and enumeration yields 2 then 5.
 */
using MELVENIX.Sesam.SifApi.AnalysisModel;
using System;
using System.Collections;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.FiniteElement.Model
{
    /// <summary>
    /// A lightweight IFiniteElementCollection over a set of global IDs,
    /// enumerated in ascending order.
    /// </summary>
    internal sealed class SuperElementFlattenedCollection : IFiniteElementCollection, IDisposable
    {
        private readonly HashSet<long> _ids;
        private readonly List<long> _sortedIds;

        public SuperElementFlattenedCollection(IEnumerable<long> globalIds)
        {
            _ids = new HashSet<long>(globalIds);
            _sortedIds = new List<long>(_ids);
            _sortedIds.Sort();
        }

        public long Count => _sortedIds.Count;

        public bool ContainsKey(long key) => _ids.Contains(key);

        /// <summary>
        /// The value returned is the key itself when present, and 0 when absent.
        /// </summary>
        public bool TryGetValue(long key, out long value)
        {
            if (_ids.Contains(key))
            {
                value = key;
                return true;
            }
            value = 0;
            return false;
        }

        public IEnumerator GetEnumerator() => new IdEnumerator(_sortedIds);

        public void Clear()
        {
            _ids.Clear();
            _sortedIds.Clear();
        }

        public void Dispose()
        {
            Clear();
        }

        // Lightweight enumerator that yields long (the ID itself) as "items"
        private sealed class IdEnumerator : IEnumerator
        {
            private readonly List<long> _list;
            private int _index = -1;

            /// <summary>
            /// Keeps a reference to the collection's list, so a later Clear also empties what this
            /// enumerator sees.
            /// </summary>
            public IdEnumerator(List<long> list) => _list = list;

            public bool MoveNext() => ++_index < _list.Count;

            public object Current => _list[_index];

            public void Reset() => _index = -1;
        }
    }
}
