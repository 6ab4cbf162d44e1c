/*
 * Builds one-dimensional quadrature tables as GaussData objects. Get maps a rule number to a
 * private builder. Each builder allocates a new GaussData, sets NumberOfPoints, and fills parallel
 * Abscis and Weight arrays from the constants, so no state is shared between calls. Abscissae are
 * symmetric about zero and run from the positive end down to the negative end, and each table's
 * weights sum to 2.
 */
using System;
using System.Globalization;


namespace MELVENIX.Sesam.Sif.FiniteElement.NumInt;

public class Gauss
{
  #region fields

  /// <summary>
  /// Constants with A in their name fill Abscis and those with W fill Weight. The digit after GAU
  /// is the point count of the builder that reads them, and each nonzero abscissa is also stored
  /// negated.
  /// </summary>
  private const double GAU2A1 =  0.5773502691896257;
  private const double GAU2W1 =  1.0;

  private const double GAU3A1 =  0.7745966692414834;
  private const double GAU3A2 =  0.0;
  private const double GAU3W1 =  0.5555555555555556;
  private const double GAU3W2 =  0.8888888888888888;

  private const double GAU4A1 =  0.8611363115940526;
  private const double GAU4A2 =  0.33998104358485626;
  private const double GAU4W1 =  0.34785484513745385;
  private const double GAU4W2 =  0.6521451548625461;

  private const double GAU5A1 =  0.9061798459386640;
  private const double GAU5A2 =  0.5384693101056831;
  private const double GAU5A3 =  0.0000000000000000;
  private const double GAU5W1 =  0.23692688505618908;
  private const double GAU5W2 =  0.47862867049936647;
  private const double GAU5W3 =  0.5688888888888889;

  #endregion fields


  #region methods

  public GaussData Get(int intRule)
  {
    // Only 2, 3 and 4 are accepted. Any other value, such as 1 or 6, throws
    // ArgumentOutOfRangeException, with the value formatted in invariant culture.
    switch (intRule)
    {
      case 2  : return Gauss_02();
      case 3  : return Gauss_03();
      case 4  : return Gauss_04();
      default : throw new System.ArgumentOutOfRangeException("Gauss::Get -- unknown integration rule -- intRule = " + intRule.ToString(CultureInfo.InvariantCulture));
    }
  }

  private GaussData Gauss_02()
  {
    GaussData gau = new GaussData();

    gau.NumberOfPoints = 2;

    gau.Abscis    = new double[2];

    gau.Abscis[0] =  GAU2A1;
    gau.Abscis[1] = -GAU2A1;

    gau.Weight    = new double[2];

    // Both points share weight 1.0, so the weights total 2.
    gau.Weight[0] =  GAU2W1;
    gau.Weight[1] =  GAU2W1;

    return gau;
  }

  private GaussData Gauss_03()
  {
    GaussData gau = new GaussData();

    gau.NumberOfPoints = 3;

    gau.Abscis = new double[3];

    gau.Abscis[0] =  GAU3A1;
    gau.Abscis[1] =  GAU3A2;
    gau.Abscis[2] = -GAU3A1;

    gau.Weight = new double[3];

    // Weights 0.5556 + 0.8889 + 0.5556 total 2, and the point at zero carries the largest weight.
    gau.Weight[0] =  GAU3W1;
    gau.Weight[1] =  GAU3W2;
    gau.Weight[2] =  GAU3W1;

    return gau;
  }

  private GaussData Gauss_04()
  {
    GaussData gau = new GaussData();

    gau.NumberOfPoints = 4;

    gau.Abscis = new double[4];

    gau.Abscis[0] =  GAU4A1;
    gau.Abscis[1] =  GAU4A2;
    gau.Abscis[2] = -GAU4A2;
    gau.Abscis[3] = -GAU4A1;

    gau.Weight = new double[4];

    // Outer points carry 0.3479 and inner ones 0.6521, giving 2 × (0.3479 + 0.6521) = 2.
    gau.Weight[0] =  GAU4W1;
    gau.Weight[1] =  GAU4W2;
    gau.Weight[2] =  GAU4W2;
    gau.Weight[3] =  GAU4W1;

    return gau;
  }

  private GaussData Gauss_05()
  {
    GaussData gau = new GaussData();

    gau.NumberOfPoints = 5;

    gau.Abscis = new double[5];

    gau.Abscis[0] =  GAU5A1;
    gau.Abscis[1] =  GAU5A2;
    gau.Abscis[2] =  GAU5A3;
    gau.Abscis[3] = -GAU5A2;
    gau.Abscis[4] = -GAU5A1;

    gau.Weight = new double[5];

    // Weights 2 × 0.2369 + 2 × 0.4786 + 0.5689 total 2.
    gau.Weight[0] =  GAU5W1;
    gau.Weight[1] =  GAU5W2;
    gau.Weight[2] =  GAU5W3;
    gau.Weight[3] =  GAU5W2;
    gau.Weight[4] =  GAU5W1;

    return gau;
  }

  #endregion methods

}
