/*
 * Keeps items in a sorted list of per-priority lists; Peek and Dequeue serve the highest priority
 * first and, within one priority, the item added earliest.
 */
using System.Collections.Generic;

namespace OBBEBEX.One.TaskExecution.Utilities
{
  public class PrioritizedQueue<T> where T: class
  {
    SortedList<int, List<T>> _items = new SortedList<int, List<T>>();

    public void Add(int priority, T item)
    {
      if (!_items.ContainsKey(priority))
        _items[priority] = new List<T>();
      _items[priority].Add(item);
    }

    public int Count
    {
      get
      {
        int Count = 0;
        for (int i = 0; i < _items.Count; ++i)
        {
          var ent = _items.Values[i];
          Count += ent.Count;
        }
        return Count;
      }
    }

    public T Peek()
    {
      if (_items.Count > 0)
      {
        // The last key of the ascending SortedList is the highest priority, so with keys 1 and 5
        // the items under 5 come out first.
        var ent = _items[_items.Keys[_items.Count-1]];
        if (ent.Count > 0)
          return ent[0];
      }
      return default(T);
    }

    public T Dequeue()
    {
      if (_items.Count > 0)
      {
        var key = _items.Keys[_items.Count - 1];
        var ent = _items[key];
        if (ent.Count > 0)
        {
          var item = ent[0];
          ent.Remove(item);
          // Dropping an emptied bucket lets Peek and Dequeue reach lower priorities, since both
          // look only at the top bucket.
          if (ent.Count == 0)
            _items.Remove(key);
          return item;
        }
      }
      return default(T);
    }

    internal SortedList<int, List<T>> Items { get => _items; }

    internal void Clear() { _items.Clear(); }
  }
}
