/*
 * Groups values under integer keys kept in ascending order. Add appends to the list for a key,
 * creating that list on first use. The indexer, Keys and the enumerator then hand those lists back
 * out.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MELVENIX.Sesam.Sif.Decoder
{
    /// <summary>
    /// Maps one key to many values.
    /// I.e. a dictionary where the value is a list.
    /// </summary>
    /// <typeparam name="TV"></typeparam>
    public class MultiMapInt<TV>
    {
        private readonly SortedDictionary<int, List<TV>> _dictionary = new SortedDictionary<int, List<TV>>();

        /// <summary>
        /// Duplicate values under one key are all kept, in insertion order, since each call only
        /// appends.
        /// </summary>
        public void Add(int key, TV value)
        {
            List<TV> list;
            if (this._dictionary.TryGetValue(key, out list))
            {
                list.Add(value);
            }
            else
            {
                list = new List<TV> { value };
                this._dictionary[key] = list;
            }
        }

        public IEnumerable<int> Keys
        {
            get { return this._dictionary.Keys; }
        }

        public List<TV> this[int key]
        {
            get
            {
                List<TV> reval;
                // A missing key yields a new empty list that is not stored, so adding to it leaves
                // the map unchanged.
                return this._dictionary.TryGetValue(key, out reval) ? reval : new List<TV>();
            }
        }

        /// <summary>
        /// Lists come out in ascending key order. This public method is enough for foreach to walk
        /// the map, even though the class declares no IEnumerable.
        /// </summary>
        public IEnumerator<List<TV>> GetEnumerator()
        {
            return
                this._dictionary.Select(
                    kvp => kvp.Value).GetEnumerator();
        }

        public int Count
        {
            get { return this._dictionary.Count; }
        }
    }
}
