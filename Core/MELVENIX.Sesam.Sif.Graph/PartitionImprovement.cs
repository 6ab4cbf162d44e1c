namespace MELVENIX.Sesam.Sif.Graph;

/// <summary>
///  Graph Partitioning Methods.
/// </summary>
public static class PartitionImprovement
{
  public static void KernighanLin()
  {
  }

  public static void FiducciaMattheyses()
  {
  }
}
