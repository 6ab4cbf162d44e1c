namespace MELVENIX.Sesam.Sif.Graph;

public class PriorityQueue
{
  SortedLexicon<int, int> theQueue;

  /// <summary>
  /// Initialize the queue (create the required size array)
  /// </summary>
  public PriorityQueue()
  {
    var reverseComparer = Comparer<int>.Create(reverseCompareInt);

    // Both keys and values use the reversed comparer.
    theQueue = new SortedLexicon<int, int>(reverseComparer, reverseComparer);
  }

  static int reverseCompareInt(int a, int b) { return b.CompareTo(a); }

  /// <summary>
  /// Dequeue
  /// </summary>
  public ComparablePair<int> Dequeue()
  {
    // On an empty queue the freshly constructed pair is returned unchanged.
    ComparablePair<int> pair = new ComparablePair<int>();

    foreach (KeyValuePair<int, int> p in theQueue)
    {
      pair.X = p.Key;
      pair.Y = p.Value;
      // Removing during enumeration is tolerated only because the loop breaks at once.
      theQueue.Remove(p);
      break;
    }
    return pair;
  }

  /// <summary>
  /// Enqueue
  /// </summary>
  public void Enqueue(ComparablePair<int> toAdd)
  {
    theQueue.Add(toAdd.X, toAdd.Y);
  }

  /// <summary>
  /// Remove
  /// </summary>
  public void Remove(ComparablePair<int> toRemove)
  {
    theQueue.Remove(toRemove.X, toRemove.Y);
  }

  /// <summary>
  /// Count
  /// </summary>
  public int Count
  {
    get { return theQueue.Count; }
  }
}
