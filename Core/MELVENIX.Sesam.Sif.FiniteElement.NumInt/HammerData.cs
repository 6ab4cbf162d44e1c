/*
 * Carries one point table: a point count and parallel AI, AJ and H arrays.
 */
namespace MELVENIX.Sesam.Sif.FiniteElement.NumInt;

public class HammerData
{
  public int NumberOfPoints { get; set; }

  public double[]? AI { get; set; }

  public double[]? AJ { get; set; }

  public double[]? H  { get; set; }
}
