/*
 * Integer codes for vertex assignment to parts A and B, including roots.
 */
namespace MELVENIX.Sesam.Sif.Graph;

public struct Partition
{
  public const int nodeInB = 2;
  public const int nodeInA = 1;
  public const int notAssigned = 0;
  public const int rootInA = -1;
  public const int rootInB = -2;
  public const int partIndexMax = 3;
}
