/*
 * Returns one-dimensional quadrature tables on the interval from -1 to 1 as lists of (Weight,
 * Abscis) tuples, for the IntegrationRulesBeam methods or any loop that sums weight times function
 * value. Each method builds a fresh list on every call, so a caller may change its list without
 * affecting later calls. Points run from the most negative abscissa to the most positive and are
 * symmetric about zero, with equal weights on mirrored points. Every table's weights add up to 2,
 * the length of the interval.
 */
using System.Collections.Generic;


namespace MELVENIX.Sesam.Sif.FiniteElement.NumInt;

public static class GaussQuadrature
{
  #region methods

  /// <summary>
  /// One point at zero with weight 2. For f(x) = 1 this gives 2, and for f(x) = x it gives 0, both
  /// exact.
  /// </summary>
  public static List<(double Weight, double Abscis)> Gauss01Point()
  {
    List<(double Weight, double Abscis)> pairs = new();

    // The tuple is written weight first and abscissa second. Consumers deconstruct by position, so
    // swapping the two would integrate with the wrong values without any error.
    pairs.Add(new( 2.0000000000000000,  0.0000000000000000));

    return pairs;
  }

  public static List<(double Weight, double Abscis)> Gauss02Point()
  {
    List<(double Weight, double Abscis)> pairs = new();

    // Example with f(x) = x²: 1 × 0.3333 + 1 × 0.3333 = 0.6667, which matches the exact integral
    // 2/3.
    pairs.Add(new( 1.0000000000000000, -0.5773502691896257));
    pairs.Add(new( 1.0000000000000000,  0.5773502691896257));

    return pairs;
  }

  public static List<(double Weight, double Abscis)> Gauss03Point()
  {
    List<(double Weight, double Abscis)> pairs = new();

    // Weights 0.5556 + 0.8889 + 0.5556 = 2. With an odd point count, one point sits at zero.
    pairs.Add(new( 0.5555555555555556, -0.7745966692414834));
    pairs.Add(new( 0.8888888888888888,  0.0000000000000000));
    pairs.Add(new( 0.5555555555555556,  0.7745966692414834));

    return pairs;
  }

  public static List<(double Weight, double Abscis)> Gauss04Point()
  {
    List<(double Weight, double Abscis)> pairs = new();

    // Weights 2 × (0.3479 + 0.6521) = 2.
    pairs.Add(new( 0.3478548451374538, -0.8611363115940526));
    pairs.Add(new( 0.6521451548625461, -0.3399810435848563));
    pairs.Add(new( 0.6521451548625461,  0.3399810435848563));
    pairs.Add(new( 0.3478548451374538,  0.8611363115940526));

    return pairs;
  }

  public static List<(double Weight, double Abscis)> Gauss05Point()
  {
    List<(double Weight, double Abscis)> pairs = new();

    // Weights 2 × 0.2369 + 2 × 0.4786 + 0.5689 = 2.
    pairs.Add(new( 0.2369268850561891, -0.9061798459386640));
    pairs.Add(new( 0.4786286704993665, -0.5384693101056831));
    pairs.Add(new( 0.5688888888888889,  0.0000000000000000));
    pairs.Add(new( 0.4786286704993665,  0.5384693101056831));
    pairs.Add(new( 0.2369268850561891,  0.9061798459386640));

    return pairs;
  }

  public static List<(double Weight, double Abscis)> Gauss06Point()
  {
    List<(double Weight, double Abscis)> pairs = new();

    // Three mirrored pairs and no point at zero. The weights 0.1713 + 0.3608 + 0.4679 sum to 1 on
    // each side.
    pairs.Add(new( 0.1713244923791704, -0.9324695142031520));
    pairs.Add(new( 0.3607615730481386, -0.6612093864662645));
    pairs.Add(new( 0.4679139345726910, -0.2386191860831969));
    pairs.Add(new( 0.4679139345726910,  0.2386191860831969));
    pairs.Add(new( 0.3607615730481386,  0.6612093864662645));
    pairs.Add(new( 0.1713244923791704,  0.9324695142031520));

    return pairs;
  }

  public static List<(double Weight, double Abscis)> Gauss07Point()
  {
    List<(double Weight, double Abscis)> pairs = new();

    // These seven abscissae reappear at indices 1, 3, 5, 7, 9, 11 and 13 of Kronrod15Point.
    // Weights total 2 × 0.7910 + 0.4180 = 2.
    pairs.Add(new( 0.1294849661688697, -0.9491079123427585));
    pairs.Add(new( 0.2797053914892767, -0.7415311855993943));
    pairs.Add(new( 0.3818300505051189, -0.4058451513773972));
    pairs.Add(new( 0.4179591836734694,  0.0000000000000000));
    pairs.Add(new( 0.3818300505051189,  0.4058451513773972));
    pairs.Add(new( 0.2797053914892767,  0.7415311855993943));
    pairs.Add(new( 0.1294849661688697,  0.9491079123427585));

    return pairs;
  }

  public static List<(double Weight, double Abscis)> Kronrod15Point()
  {
    List<(double Weight, double Abscis)> pairs = new();

    // Fifteen points whose odd-indexed abscissae equal those of Gauss07Point, with eight more
    // points interleaved between them. The weights differ from the seven-point ones, e.g. 0.0631
    // rather than 0.1295 at ±0.9491, and total 2 × 0.8953 + 0.2095 = 2.
    pairs.Add(new( 0.02293532201052922, -0.9914553711208126));
    pairs.Add(new( 0.06309209262997854, -0.9491079123427585));
    pairs.Add(new( 0.1047900103222502, -0.8648644233597691));
    pairs.Add(new( 0.1406532597155259, -0.7415311855993943));
    pairs.Add(new( 0.1690047266392679, -0.5860872354676911));
    pairs.Add(new( 0.1903505780647854, -0.4058451513773972));
    pairs.Add(new( 0.2044329400752989, -0.2077849550078985));
    pairs.Add(new( 0.2094821410847278,  0.0000000000000000));
    pairs.Add(new( 0.2044329400752989,  0.2077849550078985));
    pairs.Add(new( 0.1903505780647854,  0.4058451513773972));
    pairs.Add(new( 0.1690047266392679,  0.5860872354676911));
    pairs.Add(new( 0.1406532597155259,  0.7415311855993943));
    pairs.Add(new( 0.1047900103222502,  0.8648644233597691));
    pairs.Add(new( 0.06309209262997854,  0.9491079123427585));
    pairs.Add(new( 0.02293532201052922,  0.9914553711208126));

    return pairs;
  }

  public static List<(double Weight, double Abscis)> Gauss32Point()
  {
    List<(double Weight, double Abscis)> pairs = new();

    // Thirty-two points in sixteen mirrored pairs, with no point at zero. The smallest weights sit
    // nearest the ends, e.g. 0.0070 at ±0.9973 against 0.0965 at ±0.0483.
    pairs.Add(new( 0.0070186100094701, -0.9972638618494816));
    pairs.Add(new( 0.0162743947309057, -0.9856115115452684));
    pairs.Add(new( 0.0253920653092621, -0.9647622555875064));
    pairs.Add(new( 0.0342738629130214, -0.9349060759377397));
    pairs.Add(new( 0.0428358980222267, -0.8963211557660521));
    pairs.Add(new( 0.0509980592623762, -0.8493676137325700));
    pairs.Add(new( 0.0586840934785355, -0.7944837959679424));
    pairs.Add(new( 0.0658222227763618, -0.7321821187402897));
    pairs.Add(new( 0.0723457941088485, -0.6630442669302152));
    pairs.Add(new( 0.0781938957870703, -0.5877157572407623));
    pairs.Add(new( 0.0833119242269467, -0.5068999089322294));
    pairs.Add(new( 0.0876520930044038, -0.4213512761306353));
    pairs.Add(new( 0.0911738786957639, -0.3318686022821277));
    pairs.Add(new( 0.0938443990808046, -0.2392873622521371));
    pairs.Add(new( 0.0956387200792749, -0.1444719615827965));
    pairs.Add(new( 0.0965400885147278, -0.0483076656877383));
    pairs.Add(new( 0.0965400885147278,  0.0483076656877383));
    pairs.Add(new( 0.0956387200792749,  0.1444719615827965));
    pairs.Add(new( 0.0938443990808046,  0.2392873622521371));
    pairs.Add(new( 0.0911738786957639,  0.3318686022821277));
    pairs.Add(new( 0.0876520930044038,  0.4213512761306353));
    pairs.Add(new( 0.0833119242269467,  0.5068999089322294));
    pairs.Add(new( 0.0781938957870703,  0.5877157572407623));
    pairs.Add(new( 0.0723457941088485,  0.6630442669302152));
    pairs.Add(new( 0.0658222227763618,  0.7321821187402897));
    pairs.Add(new( 0.0586840934785355,  0.7944837959679424));
    pairs.Add(new( 0.0509980592623762,  0.8493676137325700));
    pairs.Add(new( 0.0428358980222267,  0.8963211557660521));
    pairs.Add(new( 0.0342738629130214,  0.9349060759377397));
    pairs.Add(new( 0.0253920653092621,  0.9647622555875064));
    pairs.Add(new( 0.0162743947309057,  0.9856115115452684));
    pairs.Add(new( 0.0070186100094701,  0.9972638618494816));

    return pairs;
  }
  #endregion methods

}
