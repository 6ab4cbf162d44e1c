/*
 * Carries one quadrature table: a point count and parallel Abscis and Weight arrays.
 */
namespace MELVENIX.Sesam.Sif.FiniteElement.NumInt;

public class GaussData
{
    public int NumberOfPoints { get; set; }

    public double[]? Abscis { get; set; }

    public double[]? Weight { get; set; }
}
