/*
 * Integrates f over [a, b] in the same way as the interval Gauss1D, but takes KeyValuePair lists
 * whose Key is the weight and whose Value is the abscissa on [-1, 1].
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.FiniteElement.NumInt;

public static class TryCompute
{
  #region delegates

  /// <summary>
  /// A separate delegate type from Function1D, so a Function1D instance cannot be passed here
  /// directly.
  /// </summary>
  public delegate double Function(double x);

  #endregion delegates

  #region methods

  public static double Compute(double a, double b, Function f, List<KeyValuePair<double, double>> pairs)
  {
    double integral = 0.0;

    double abMinus  = (b - a) / 2.0;
    double abPlus   = (b + a) / 2.0;

    foreach (KeyValuePair<double, double> weightAbscis in pairs)
    {
      integral = integral + weightAbscis.Key * f(weightAbscis.Value * abMinus + abPlus);
    }

    return integral * abMinus;
  }

  #endregion methods
}
