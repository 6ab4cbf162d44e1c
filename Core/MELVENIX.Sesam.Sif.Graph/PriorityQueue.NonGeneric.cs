namespace MELVENIX.Sesam.Sif.Graph;

/// <summary>
/// Development priority queue for Patch Determinator.
/// </summary>
public class PriorityQueue<T> where T : IComparable<T>
{
  /// <summary>
  /// A binary min-heap: parent i has children 2i+1 and 2i+2, and the smallest item by CompareTo is
  /// at index 0.
  /// </summary>
  List<T> data;

  /// <summary>
  /// Initialize the queue (create the required size array)
  /// </summary>
  public PriorityQueue()
  {
    data = new List<T>();
  }

  /// <summary>
  /// Enqueue item to the queue.
  /// </summary>
  public void Enqueue(T item)
  {
    data.Add(item);
    int ci = data.Count - 1; // child index; start at end
    while (ci > 0)
    {
      int pi = (ci - 1) / 2; // parent index
      // Equal items stop the sift, so items of equal priority leave in no fixed order.
      if (data[ci].CompareTo(data[pi]) >= 0) break; // child item is larger than (or equal) parent so we're done
      T tmp = data[ci]; data[ci] = data[pi]; data[pi] = tmp;
      ci = pi;
    }
  }

  /// <summary>
  /// Dequeue the top item of the queue.
  /// </summary>
  public T Dequeue()
  {
    // assumes pq is not empty; up to calling code
    int li = data.Count - 1; // last index (before removal)
    T frontItem = data[0];   // fetch the front
    // With one item this stores it onto itself; after removal li is -1 and the sift loop exits at
    // once.
    data[0] = data[li];
    data.RemoveAt(li);

    --li; // last index (after removal)
    int pi = 0; // parent index. start at front of pq
    while (true)
    {
      int ci = pi * 2 + 1; // left child index of parent
      if (ci > li) break;  // no children so done
      int rc = ci + 1;     // right child
      if (rc <= li && data[rc].CompareTo(data[ci]) < 0) // if there is a rc (ci + 1), and it is smaller than left child, use it
        ci = rc;
      if (data[pi].CompareTo(data[ci]) <= 0) break; // parent is smaller than (or equal to) smallest child so done
      T tmp = data[pi]; data[pi] = data[ci]; data[ci] = tmp; // swap parent and child
      pi = ci;
    }
    return frontItem;
  }

  /// <summary>
  /// Peek at the top item.
  /// </summary>
  public T Peek()
  {
    // Throws on an empty queue.
    return data[0]; //return the first item.
  }

  /// <summary>
  /// Count the items in the queue.
  /// </summary>
  public int Count()
  {
    return data.Count;
  }

  /// <summary>
  /// Print the queue.
  /// </summary>
  public override string ToString()
  {
    string s = "";
    for (int i = 0; i < data.Count; ++i)
      s += data[i].ToString() + " ";
    s += "count = " + data.Count;
    return s;
  }

  /// <summary>
  /// Check if the queue is consistent.
  /// </summary>
  public bool IsConsistent() // is item at [pi] <= both children (if exist)?
  {
    // An empty queue or single element is always consistent.
    // is item at data[pi] <= data[childLeft] and data[childRight]
    if (data.Count == 0) return true;
    int lastIndex = data.Count - 1;
    for (int pi = 0; pi < data.Count; ++pi) // each parent index
    {
      int li = (2 * pi) + 1;  // left child index
      int ri = (2 * pi) + 2; // right child index   
      if (li <= lastIndex) // if there is a left child
      {
        if (data[pi].CompareTo(data[li]) > 0) // check if smaller.
          return false;
      }
      if (ri <= lastIndex) // if there is a right child
      {
        if (data[pi].CompareTo(data[ri]) > 0) // check if smaller.
          return false;
      }
    }
    return true;
  }
}
