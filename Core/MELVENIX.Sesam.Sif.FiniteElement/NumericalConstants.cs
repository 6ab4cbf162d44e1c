/*
 * Holds shared numeric values: whole numbers and simple fractions as doubles, a block of fixed
 * decimal literals, powers of ten from 10 to 1e20, and their reciprocals, some of which are scaled
 * into thresholds. Everything up to T24W6 is const and is folded into callers at compile time. The
 * BIG, EPSM and threshold values are static fields computed once during type initialization.
 */
namespace MELVENIX.Sesam.Sif.FiniteElement;

/// <summary>
/// Class: CONST
///
/// Numerical constants.
/// </summary>
public static class NumericalConstants
{
  #region Public fields
  //   |----------------------------------------+-------------------------|
  //    name                                     description of constant
  //    -----                                    -----------------------
  public const double PI = 3.141592653589793;      // acos(-1.0)
  /// <summary>
  /// These whole numbers are doubles so that arithmetic with them stays in floating point. For
  /// example, ONE / TWO is 0.5, whereas the integers 1 / 2 give 0.
  /// </summary>
  public const double ZERO = 0.0;
  public const double ONE = 1.0;
  public const double TWO = 2.0;
  public const double THREE = 3.0;
  public const double FOUR = 4.0;
  public const double FIVE = 5.0;
  public const double SIX = 6.0;
  public const double SEVEN = 7.0;
  public const double EIGHT = 8.0;
  public const double NINE = 9.0;
  public const double TEN = 10.0;
  public const double ELEVEN = 11.0;
  public const double TWELVE = 12.0;
  public const double THIRTEEN = 13.0;
  public const double FOURTEEN = 14.0;
  public const double FIFTEEN = 15.0;
  public const double SIXTEEN = 16.0;
  public const double EIGHTTEEN = 18.0;
  public const double TWENTY = 20.0;
  public const double TWENTYFOUR = 24.0;
  public const double THIRTY = 30.0;
  public const double THIRTYTWO = 32.0;
  public const double THIRTYFIVE = 35.0;
  public const double FORTHY = 40.0;
  public const double FORTHYTWO = 42.0;
  public const double SIXTY = 60.0;
  public const double SIXTYFOUR = 64.0;
  public const double SEVENTY = 70.0;
  public const double SEVENTYTWO = 72.0;
  public const double ONEHUNDRED = 100.0;
  public const double HAFIVE = 105.0;
  public const double HATWENTY = 120.0;
  public const double HAFORTHY = 140.0;
  public const double HAEIGHTY = 180.0;
  public const double TWHATEN = 210.0;
  public const double FOHATWENTY = 420.0;
  /// <summary>
  /// Each quotient is evaluated at compile time to the nearest double. HALF, FRAC14 and FRAC18 are
  /// therefore exact, while THIRD, FRAC16 and FRA110 are rounded approximations.
  /// </summary>
  public const double HALF = 1.0 / 2.0;
  public const double THIRD = 1.0 / 3.0;
  public const double FRAC14 = 1.0 / 4.0;
  public const double FRAC15 = 1.0 / 5.0;
  public const double FRAC25 = 2.0 / 5.0;
  public const double FRAC16 = 1.0 / 6.0;
  public const double FRAC18 = 1.0 / 8.0;
  public const double FRA110 = 1.0 / 10.0;
  public const double FRA115 = 1.0 / 15.0;
  public const double FRA120 = 1.0 / 20.0;
  public const double FRA124 = 1.0 / 24.0;
  public const double FRAC34 = 3.0 / 4.0;
  public const double FRAC35 = 3.0 / 5.0;
  public const double FRAC32 = 3.0 / 2.0;
  public const double FRAC59 = 5.0 / 9.0;
  public const double FRAC89 = 8.0 / 9.0;
  public const double FRA340 = 3.0 / 40.0;
  public const double FRA940 = 9.0 / 40.0;
  /// <summary>
  /// These literals are used exactly as written, and their precision varies: T23C61 and T24C61
  /// carry eight significant digits, while others carry full double precision.
  /// </summary>
  public const double QCTET1 = 0.585410196625;
  public const double QCTET2 = 0.138196601125;
  public const double GAU2A1 = 0.5773502691896257; // 1/sqrt(3)
  public const double GAU2W1 = 1.0;
  public const double T13W1 = -0.5625;
  public const double T13WA = 0.5208333333333334;
  public const double T23C61 = 0.65902762;
  public const double T23C62 = 0.23193337;
  public const double T23C63 = 0.10903901;
  public const double T33WA = 0.3;
  public const double T33WB = 0.03;
  public const double T14CA1 = 0.8168475729804585;
  public const double T14CA2 = 0.09157621350977074;
  public const double T14WA = 0.1099517436553218;
  public const double T14CB1 = 0.1081030181680702;
  public const double T14CB2 = 0.4459484909159649;
  public const double T14WB = 0.2233815896780115;
  public const double T15CA1 = 0.7974269853530873;
  public const double T15CA2 = 0.10128650732345634;
  public const double T15WA = 0.12593918054482714;
  public const double T15CB1 = 0.05971587178976983;
  public const double T15CB2 = 0.4701420641051151;
  public const double T15WB = 0.1323941527885062;
  /// <summary>
  /// This is the only entry in its group written as a quotient; it evaluates to 0.375.
  /// </summary>
  public const double T24W1 = 9.0 / 24.0;
  public const double T24C61 = 0.73671250;
  public const double T24C62 = 0.23793237;
  public const double T24C63 = 0.02535513;
  public const double T24W6 = 0.10416666666666667;
  /// <summary>
  /// These are not const, because Math.Pow is evaluated at type initialization, so they cannot be
  /// used in const expressions, switch labels or attribute arguments. BIGn equals 10 to the power n
  /// + 1, so BIG0 is 10 and BIG19 is 1e20.
  /// </summary>
  public static double BIG0 = 1.0 * Math.Pow(10.0, 1.0);
  public static double BIG1 = 1.0 * Math.Pow(10.0, 2.0);
  public static double BIG2 = 1.0 * Math.Pow(10.0, 3.0);
  public static double BIG3 = 1.0 * Math.Pow(10.0, 4.0);
  public static double BIG4 = 1.0 * Math.Pow(10.0, 5.0);
  public static double BIG5 = 1.0 * Math.Pow(10.0, 6.0);
  public static double BIG6 = 1.0 * Math.Pow(10.0, 7.0);
  public static double BIG7 = 1.0 * Math.Pow(10.0, 8.0);
  public static double BIG8 = 1.0 * Math.Pow(10.0, 9.0);
  public static double BIG9 = 1.0 * Math.Pow(10.0, 10.0);
  public static double BIG10 = 1.0 * Math.Pow(10.0, 11.0);
  public static double BIG11 = 1.0 * Math.Pow(10.0, 12.0);
  public static double BIG12 = 1.0 * Math.Pow(10.0, 13.0);
  public static double BIG13 = 1.0 * Math.Pow(10.0, 14.0);
  public static double BIG14 = 1.0 * Math.Pow(10.0, 15.0);
  public static double BIG15 = 1.0 * Math.Pow(10.0, 16.0);
  public static double BIG16 = 1.0 * Math.Pow(10.0, 17.0);
  public static double BIG17 = 1.0 * Math.Pow(10.0, 18.0);
  public static double BIG18 = 1.0 * Math.Pow(10.0, 19.0);
  public static double BIG19 = 1.0 * Math.Pow(10.0, 20.0);
  /// <summary>
  /// Static initializers run in textual order, so these reciprocals must stay below the BIG fields
  /// they read. If moved above, they would divide by a field still at zero and become infinity. For
  /// example, EPSM1 = 1 / 10 = 0.1 and EPSM10 = 1 / BIG9 = 1e-10.
  /// </summary>
  public static double EPSM1 = 1.0 / BIG0;
  public static double EPSM2 = 1.0 / BIG1;
  public static double EPSM3 = 1.0 / BIG2;
  public static double EPSM4 = 1.0 / BIG3;
  public static double EPSM5 = 1.0 / BIG4;
  public static double EPSM6 = 1.0 / BIG5;
  public static double EPSM7 = 1.0 / BIG6;
  public static double EPSM8 = 1.0 / BIG7;
  public static double EPSM10 = 1.0 / BIG9;
  public static double EPSM12 = 1.0 / BIG11;
  public static double EPSM15 = 1.0 / BIG14;
  public static double EPSM17 = 1.0 / BIG16;
  public static double EPSM20 = 1.0 / BIG19;
  /// <summary>
  /// Evaluates to 0.1 × 1e-8 = 1e-9.
  /// </summary>
  public static double EPSSIF = (0.1) * (1.0 / BIG7);  // Rank threshold for a sif-matrix    
  /// <summary>
  /// Evaluates to 0.1 × 1e-4 = 1e-5.
  /// </summary>
  public static double EPSDIR = (0.1) * (1.0 / BIG3);  // Rank threshold for 2 vectors
  /// <summary>
  /// Evaluates to 1e-9 × 100 = 1e-7, and it must stay below EPSSIF for the same
  /// initialization-order reason.
  /// </summary>
  public static double EPSLEN = EPSSIF * 100.0;

  #endregion Public fields

}
