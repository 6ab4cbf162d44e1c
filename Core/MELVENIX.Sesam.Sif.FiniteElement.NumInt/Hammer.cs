/*
 * Builds tabulated point rules as HammerData objects, selected by a rule number from 1 to 10. Get
 * dispatches to one private builder per number. Each builder allocates a new HammerData, sets
 * NumberOfPoints, and fills AI, AJ and H index by index from the constants, with nothing shared
 * between calls. Every AI and AJ pair at a shared index lies between 0 and 1 with a sum of at most
 * 1, and wherever H is filled its entries total 0.5. Several builders copy AI entries into AJ, so
 * AI must be filled first.
 */
using System;
using System.Globalization;

namespace MELVENIX.Sesam.Sif.FiniteElement.NumInt;

public class Hammer
{
  #region fields

  private const double THIRD =  1.0 /  3.0;
  private const double HALF  =  1.0 /  2.0;
  private const double FRAC16 =  1.0 /  6.0;

  private const double FRAC15 =  1.0 /  5.0;
  private const double FRAC35 =  3.0 /  5.0;

  private const double FRAC23 =  2.0 /  3.0;

  private const double FRA940 =  9.0 / 40.0;

  /// <summary>
  /// T13W1 is negative, so Hammer_04 has one negative H entry. The total still comes to -0.28125 +
  /// 3 × 0.2604 = 0.5.
  /// </summary>
  private const double T13W1  = -9.0 / 16.0;
  private const double T13WA  =  0.5208333333333334;

  /// <summary>
  /// These three add up to 1.0. Hammer_05 and Hammer_06 use every ordered pair of two different
  /// ones as an (AI, AJ) point.
  /// </summary>
  private const double T23C61 =    0.6590276200000;
  private const double T23C62 =    0.2319333700000;
  private const double T23C63 =    0.1090390100000;

  /// <summary>
  /// T14CA1 + 2 × T14CA2 = 1.0 and T14CB1 + 2 × T14CB2 = 1.0. Hammer_07 halves T14WA and T14WB into
  /// H.
  /// </summary>
  private const double T14CA1 =    0.8168475729804585;
  private const double T14CA2 =    0.09157621350977073;
  private const double T14CB1 =    0.1081030181680702;
  private const double T14CB2 =    0.4459484909159649;
  private const double T14WA  =    0.1099517436553218;
  private const double T14WB  =    0.2233815896780115;

  /// <summary>
  /// T24C61 + T24C62 + T24C63 = 1.0. Hammer_08 halves T24W1 and T24W6 into H, giving 3/16 + 6 ×
  /// 5/96 = 0.5.
  /// </summary>
  private const double T24C61 =    0.73671250;
  private const double T24C62 =    0.23793237;
  private const double T24C63 =    0.02535513;
  private const double T24W1  =    3.00000/8.0;
  private const double T24W6  =    5.00000/48.0;

  /// <summary>
  /// T15CA1 + 2 × T15CA2 = 1.0 and T15CB1 + 2 × T15CB2 = 1.0. Hammer_09 reads these.
  /// </summary>
  private const double T15CA1 =    0.7974269853530873;
  private const double T15CA2 =    0.10128650732345634;
  private const double T15CB1 =    0.05971587178976982;
  private const double T15CB2 =    0.4701420641051151;
  private const double T15WA  =    0.12593918054482714;
  private const double T15WB  =    0.1323941527885062;

  #endregion fields


  #region methods

  public HammerData Get(int intRule)
  {
    // Numbers 1 to 10 are accepted. Anything else, such as 0 or 11, throws
    // ArgumentOutOfRangeException, with the value in invariant culture.
    switch (intRule)
    {
      case 1  : return Hammer_01();
      case 2  : return Hammer_02();
      case 3  : return Hammer_03();
      case 4  : return Hammer_04();
      case 5  : return Hammer_05();
      case 6  : return Hammer_06();
      case 7  : return Hammer_07();
      case 8  : return Hammer_08();
      case 9  : return Hammer_09();
      case 10 : return Hammer_10();
      default : throw new System.ArgumentOutOfRangeException("Hammer::Get -- unknown integration rule -- intRule = " + intRule.ToString(CultureInfo.InvariantCulture));
    }
  }

  private HammerData Hammer_01()
  {
    HammerData ham = new HammerData();
    
    ham.NumberOfPoints = 1;
    
    ham.AI = new double[1];
    // A single point at (1/3, 1/3) carrying the full weight 0.5.
    ham.AI[0] = THIRD;
    
    ham.AJ = new double[1];
    ham.AJ[0] = THIRD;
    
    ham.H = new double[1];
    ham.H[0] = HALF;

    return ham;
  }

  private HammerData Hammer_02()
  {
    HammerData ham = new HammerData();

    ham.NumberOfPoints = 3;

    ham.AI = new double[3];

    ham.AI[0] =  HALF;  //= 0.5
    ham.AI[1] =  0.0;
    ham.AI[2] =  HALF;

    ham.AJ = new double[3];

    ham.AJ[0] =  HALF;  //= 0.5
    ham.AJ[1] =  HALF;
    ham.AJ[2] =  0.0;

    ham.H = new double[3];

    ham.H[0] =  FRAC16;  //= 1.0/6.0
    ham.H[1] =  FRAC16;
    ham.H[2] =  FRAC16;

    return ham;
  }

  private HammerData Hammer_03()
  {
    HammerData ham = new HammerData();

    ham.NumberOfPoints = 3;

    ham.AI = new double[3];

    // Pairs by index are (2/3, 1/6), (1/6, 2/3) and (1/6, 1/6), each weighted 1/6, for a total of
    // 0.5.
    ham.AI[0] =  FRAC23;  //= 2.0/3.0
    ham.AI[1] =  FRAC16;  //= 1.0/6.0
    ham.AI[2] =  FRAC16;

    ham.AJ = new double[3];

    ham.AJ[0] =  FRAC16;
    ham.AJ[1] =  FRAC23;
    ham.AJ[2] =  FRAC16;

    ham.H = new double[3];

    ham.H[0] =  FRAC16;
    ham.H[1] =  FRAC16;
    ham.H[2] =  FRAC16;

    return ham;
  }

  private HammerData Hammer_04()
  {
    HammerData ham = new HammerData();

    ham.NumberOfPoints = 4;

    ham.AI = new double[4];

    // Pairs by index are (1/3, 1/3), (3/5, 1/5), (1/5, 3/5) and (1/5, 1/5).
    ham.AI[0] =  THIRD;  // = 1.0/3.0
    ham.AI[1] =  FRAC35; // = 3.0/5.0
    ham.AI[2] =  FRAC15; // = 1.0/5.0
    ham.AI[3] =  FRAC15;

    ham.AJ = new double[4];

    ham.AJ[0] =  THIRD;
    ham.AJ[1] =  FRAC15;
    ham.AJ[2] =  FRAC35;
    ham.AJ[3] =  FRAC15;

    ham.H = new double[4];

    ham.H[0] =  T13W1 * HALF;  //= -0.28125
    ham.H[1] =  T13WA * HALF;  //=  0.2604166666666667
    ham.H[2] =  T13WA * HALF;
    ham.H[3] =  T13WA * HALF;

    return ham;
  }

  private HammerData Hammer_05()
  {
    HammerData ham = new HammerData();

    ham.NumberOfPoints = 6;

    ham.AI = new double[6];

    ham.AI[0] =  T23C61;
    ham.AI[1] =  T23C61;
    ham.AI[2] =  T23C62;
    ham.AI[3] =  T23C62;
    ham.AI[4] =  T23C63;
    ham.AI[5] =  T23C63;

    ham.AJ = new double[6];

    // Copying from AI gives the pairs (C61, C62), (C61, C63), (C62, C61), (C62, C63), (C63, C61)
    // and (C63, C62), using the T23 constants.
    ham.AJ[0] =  ham.AI[2];
    ham.AJ[1] =  ham.AI[4];
    ham.AJ[2] =  ham.AI[0];
    ham.AJ[3] =  ham.AI[4];
    ham.AJ[4] =  ham.AI[0];
    ham.AJ[5] =  ham.AI[2];

    ham.H = new double[6];

    // Six equal weights of 1/12 total 0.5.
    ham.H[0] =  FRAC16 * HALF;  //= 1.0/12.0
    ham.H[1] =  FRAC16 * HALF;
    ham.H[2] =  FRAC16 * HALF;
    ham.H[3] =  FRAC16 * HALF;
    ham.H[4] =  FRAC16 * HALF;
    ham.H[5] =  FRAC16 * HALF;

    return ham;
  }

  private HammerData Hammer_06()
  {
    HammerData ham = new HammerData();

    ham.NumberOfPoints = 6;

    ham.AI = new double[6];

    ham.AI[0] =  T23C61;
    ham.AI[1] =  T23C61;
    ham.AI[2] =  T23C62;
    ham.AI[3] =  T23C62;
    ham.AI[4] =  T23C63;
    ham.AI[5] =  T23C63;

    ham.AJ = new double[6];

    // Same copying scheme as Hammer_05, giving the same six (AI, AJ) pairs.
    ham.AJ[0] =  ham.AI[2];
    ham.AJ[1] =  ham.AI[4];
    ham.AJ[2] =  ham.AI[0];
    ham.AJ[3] =  ham.AI[4];
    ham.AJ[4] =  ham.AI[0];
    ham.AJ[5] =  ham.AI[2];

    ham.H = new double[6];

    ham.H[0] =  FRAC16 * HALF;
    ham.H[1] =  FRAC16 * HALF;
    ham.H[2] =  FRAC16 * HALF;
    ham.H[3] =  FRAC16 * HALF;
    ham.H[4] =  FRAC16 * HALF;
    ham.H[5] =  FRAC16 * HALF;

    return ham;
  }

  private HammerData Hammer_07()
  {
    HammerData ham = new HammerData();

    ham.NumberOfPoints = 6;

    ham.AI = new double[7];

    ham.AI[0] =  T14CA1;
    ham.AI[1] =  T14CA2;
    ham.AI[2] =  T14CA2;
    ham.AI[3] =  T14CB1;
    ham.AI[4] =  T14CB2;
    ham.AI[5] =  T14CB2;
    ham.AI[6] =  T14CA2;

    ham.AJ = new double[6];

    // The six weighted points are (CA1, CA2), (CA2, CA1), (CA2, CA2), (CB1, CB2), (CB2, CB1) and
    // (CB2, CB2), using the T14 constants. AJ[1] to AJ[5] read AI entries set above.
    ham.AJ[0] =  T14CA2;
    ham.AJ[1] =  ham.AI[0];
    ham.AJ[2] =  ham.AI[1];
    ham.AJ[3] =  ham.AI[4];
    ham.AJ[4] =  ham.AI[3];
    ham.AJ[5] =  ham.AI[4];

    ham.H = new double[6];

    // Three points share T14WA/2 and three share T14WB/2: 3 × 0.05498 + 3 × 0.11169 = 0.5.
    ham.H[0] =  T14WA * HALF;
    ham.H[1] =  T14WA * HALF;
    ham.H[2] =  T14WA * HALF;
    ham.H[3] =  T14WB * HALF;
    ham.H[4] =  T14WB * HALF;
    ham.H[5] =  T14WB * HALF;

    return ham;
  }

  private HammerData Hammer_08()
  {
    HammerData ham = new HammerData();

    ham.NumberOfPoints = 7;

    ham.AI = new double[7];

    ham.AI[0] =  THIRD;
    ham.AI[1] =  T24C61;
    ham.AI[2] =  T24C61;
    ham.AI[3] =  T24C62;
    ham.AI[4] =  T24C62;
    ham.AI[5] =  T24C63;
    ham.AI[6] =  T24C63;

    ham.AJ = new double[7];

    // AJ copies AI, giving (1/3, 1/3) followed by all six ordered pairs of distinct T24 constants.
    ham.AJ[0] =  ham.AI[0];
    ham.AJ[1] =  ham.AI[3];
    ham.AJ[2] =  ham.AI[5];
    ham.AJ[3] =  ham.AI[1];
    ham.AJ[4] =  ham.AI[5];
    ham.AJ[5] =  ham.AI[1];
    ham.AJ[6] =  ham.AI[3];

    ham.H = new double[7];

    ham.H[0] =  T24W1 * HALF;
    ham.H[1] =  T24W6 * HALF;
    ham.H[2] =  T24W6 * HALF;
    ham.H[3] =  T24W6 * HALF;
    ham.H[4] =  T24W6 * HALF;
    ham.H[5] =  T24W6 * HALF;
    ham.H[6] =  T24W6 * HALF;

    return ham;
  }

  private HammerData Hammer_09()
  {
    HammerData ham = new HammerData();

    ham.NumberOfPoints = 7;

    ham.AI = new double[7];

    // Pairs by index are (1/3, 1/3), (CB1, CB2), (CB2, CB1), (CB2, CB2), (CA1, CA2), (CA2, CA1)
    // and (CA2, CA2), using the T15 constants.
    ham.AI[0] =  THIRD;
    ham.AI[1] =  T15CB1;
    ham.AI[2] =  T15CB2;
    ham.AI[3] =  T15CB2;
    ham.AI[4] =  T15CA1;
    ham.AI[5] =  T15CA2;
    ham.AI[6] =  T15CA2;

    ham.AJ = new double[7];

    ham.AJ[0] =  THIRD;
    ham.AJ[1] =  T15CB2;
    ham.AJ[2] =  T15CB1;
    ham.AJ[3] =  T15CB2;
    ham.AJ[4] =  T15CA2;
    ham.AJ[5] =  T15CA1;
    ham.AJ[6] =  T15CA2;

    ham.H = new double[7];

    // Weights 9/80 + 3 × 0.06620 + 3 × 0.06297 = 0.5.
    ham.H[0] =  FRA940 * HALF;
    ham.H[1] =  T15WB * HALF;
    ham.H[2] =  T15WB * HALF;
    ham.H[3] =  T15WB * HALF;
    ham.H[4] =  T15WA * HALF;
    ham.H[5] =  T15WA * HALF;
    ham.H[6] =  T15WA * HALF;

    return ham;
  }

  private HammerData Hammer_10()
  {
    HammerData ham = new HammerData();

    ham.NumberOfPoints = 7;

    // AB is used both as given and as 1 - AB. With the copies below, the pairs are (AB, 1-AB),
    // (AB, 0), (1-AB, AB), (1-AB, 0), (0, AB), (0, 1-AB) and (AB, AB).
    const double AB = 0.28867513459481287;

    ham.AI = new double[7];

    ham.AI[0] =  AB;
    ham.AI[1] =  AB;
    ham.AI[2] =  1.0 - AB;
    ham.AI[3] =  1.0 - AB;
    ham.AI[4] =  0.0;
    ham.AI[5] =  0.0;
    ham.AI[6] =  AB;

    ham.AJ = new double[7];

    ham.AJ[0] =  ham.AI[2];
    ham.AJ[1] =  0.0;
    ham.AJ[2] =  ham.AI[0];
    ham.AJ[3] =  0.0;
    ham.AJ[4] =  ham.AI[0];
    ham.AJ[5] =  ham.AI[2];
    ham.AJ[6] =  ham.AI[0];

    ham.H = new double[0];

    return ham;
  }

#endregion methods

}
