namespace MELVENIX.Sesam.Sif.Graph;

/// <summary>
/// Sorted multimap: a key may hold several values. Enumerates key/value pairs ordered by key with
/// the key comparer, and the values of one key with the value comparer; an equal pair is kept once.
/// </summary>
public class SortedLexicon<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
{
  private readonly SortedDictionary<TKey, SortedSet<TValue>> entries;
  private readonly IComparer<TValue> valueComparer;

  public SortedLexicon(IComparer<TKey> keyComparer, IComparer<TValue> valueComparer)
  {
    entries = new SortedDictionary<TKey, SortedSet<TValue>>(keyComparer);
    this.valueComparer = valueComparer;
  }

  public int Count { get; private set; }

  public void Add(TKey key, TValue value)
  {
    if (!entries.TryGetValue(key, out var values))
      entries[key] = values = new SortedSet<TValue>(valueComparer);
    if (values.Add(value))
      Count++;
  }

  public bool Remove(TKey key, TValue value)
  {
    if (!entries.TryGetValue(key, out var values) || !values.Remove(value))
      return false;
    if (values.Count == 0)
      entries.Remove(key);
    Count--;
    return true;
  }

  public bool Remove(KeyValuePair<TKey, TValue> pair) => Remove(pair.Key, pair.Value);

  public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
  {
    foreach (var entry in entries)
      foreach (var value in entry.Value)
        yield return new KeyValuePair<TKey, TValue>(entry.Key, value);
  }

  IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

/// <summary>
/// A SortedLexicon in the natural order of keys and values.
/// </summary>
public class OrderedLexicon<TKey, TValue> : SortedLexicon<TKey, TValue>
{
  public OrderedLexicon() : base(Comparer<TKey>.Default, Comparer<TValue>.Default)
  {
  }
}
