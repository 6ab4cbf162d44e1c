/*
 * Holds a 1-based permutation and its inverse (slot 0 unused), an optional Parent array and two
 * counters, and derives either array from the other.
 */
namespace MELVENIX.Sesam.Sif.Graph;

public class Ordering
{
  public int[] Permutation;
  public int[] InversePermutation;
  public int[] Parent;

  /// <summary>
  /// Number of vertices in the full graph.
  /// </summary>
  public int NumberOfVertices { get; }
  public long NumberOfSubscripts { get; set; }
  public long NumberOfEntriesInFactor { get; set; }

  /// <summary>
  /// Lets ComputeTheInversePermutation run only once. ComputeThePermutation always rebuilds and
  /// also sets the flag.
  /// </summary>
  bool _inverseIsComputed = false;
  bool _parentIsAllocated = false;

  /// <summary>
  /// Initializes Permutation and inversePermutation to be of size aNumberOfVertices + 1.
  /// </summary>

  public Ordering(int numberOfVertices)
  {
    NumberOfVertices = numberOfVertices;
    Permutation = new int[numberOfVertices + 1];
    InversePermutation = new int[numberOfVertices + 1];
    _inverseIsComputed = false;
    _parentIsAllocated = false;
  }

  public void AllocateParent()
  {
    // Allocates only once; repeated calls keep the contents.
    if (!_parentIsAllocated)
    {
      Parent = new int[NumberOfVertices + 1];
      _parentIsAllocated = true;
    }
  }

  public void ComputeTheInversePermutation()
  {
    if (_inverseIsComputed == false)
    {
      // Expects Permutation to hold each value 1..n exactly once.
      for (int i = 1; i < NumberOfVertices + 1; i++)
        InversePermutation[Permutation[i]] = i;

      _inverseIsComputed = true;
    }
  }

  public void ComputeThePermutation()
  {
    for (int i = 1; i < NumberOfVertices + 1; i++)
      Permutation[InversePermutation[i]] = i;

    _inverseIsComputed = true;
  }
}
