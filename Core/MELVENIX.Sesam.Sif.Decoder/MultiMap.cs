/*
 * Maps each ComparablePair key to a list of values. Keys stay sorted by the pair's own comparison,
 * and each key's values stay in insertion order.
 */
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

public class MultiMap<TV>
{
    public void Add(ComparablePair<int> key, TV value)
    {
        if (_dictionary.TryGetValue(key, out List<TV> list))
            list.Add(value);
        else
            _dictionary[key] = new List<TV> { value };
    }

    public IEnumerable<ComparablePair<int>> Keys => _dictionary.Keys;
    /// <summary>
    /// A missing key yields a new empty list that is not stored, so adding to it changes nothing in
    /// the map.
    /// </summary>
    public List<TV> this[ComparablePair<int> key] => _dictionary.TryGetValue(key, out List<TV> list) ? list : new List<TV>();
    public IEnumerator<List<TV>> GetEnumerator() => _dictionary.Select(kvp => kvp.Value).GetEnumerator();
    /// <summary>
    /// Counts distinct keys, not values.
    /// </summary>
    public int Count => _dictionary.Count;

    private readonly SortedDictionary<ComparablePair<int>, List<TV>> _dictionary = new SortedDictionary<ComparablePair<int>, List<TV>>();
}
