using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Per-cycle direction change criterion.
/// For each result point: for every rainflow half-cycle (on the counter indexed by the configured
/// cycle counter index), compute |Δθ| as the shortest circular distance between the
/// two PS turning points. The result point's DC value is the maximum |Δθ| across all cycles.
/// Cycles are obtained from the completed counter pass.
/// </summary>
public sealed class PerCycleDirectionChangeCriterionStrategy : IDirectionChangeCriterionStrategy
{
  /// <summary>
  /// Counter index for sig-P-1 = PS1 (major principal stress).
  /// </summary>
  public const int S4341SigP1CounterIndex = 0;

  private readonly int _cycleCounterIndex;
  private readonly double _halfBandDeg;

  /// <summary>
  /// halfBandDeg is the tolerance in degrees for the largest direction change per cycle. The
  /// default is ±10°.
  /// </summary>
  public PerCycleDirectionChangeCriterionStrategy(int cycleCounterIndex = S4341SigP1CounterIndex, double halfBandDeg = 10.0)
  {
    _cycleCounterIndex = cycleCounterIndex;
    _halfBandDeg = halfBandDeg;
  }

  public SortedDictionary<int, DirectionChangeCriterionResult> Compute(
    SortedDictionary<int, IAngleAnalysis> angleAnalysisPerResultPoint,
    SortedDictionary<int, List<HotSpotFinalResult>> hotSpotFinalResults,
    List<List<IRainflowCycleCount>>? rainflowCycleCounts)
  {
    if (rainflowCycleCounts is null)
    {
      throw new ArgumentNullException(nameof(rainflowCycleCounts),
        "PerCycleDirectionChangeCriterionStrategy requires completed rainflow cycle counts.");
    }

    SortedDictionary<int, DirectionChangeCriterionResult> result = new ();
    List<int> resultPointIds = angleAnalysisPerResultPoint.Keys.ToList();

    // The cycle-count list is matched to result points by position in the sorted key order, not by
    // id. listIndex must therefore advance on every path, including skips.
    int listIndex = 0;
    foreach (int resultPointId in resultPointIds)
    {
      IReadOnlyList<double> allAngles = angleAnalysisPerResultPoint[resultPointId].GetAllAnglesDeg();

      // A point with no angles, no matching cycle list or no such counter gets NaN and fails.
      if (allAngles.Count == 0)
      {
        result[resultPointId] = new DirectionChangeCriterionResult(double.NaN, SatisfiesCriterion: false);
        listIndex++;
        continue;
      }

      if (listIndex >= rainflowCycleCounts.Count)
      {
        result[resultPointId] = new DirectionChangeCriterionResult(double.NaN, SatisfiesCriterion: false);
        listIndex++;
        continue;
      }

      List<IRainflowCycleCount> cycleCountsForPoint = rainflowCycleCounts[listIndex];

      if (_cycleCounterIndex >= cycleCountsForPoint.Count)
      {
        result[resultPointId] = new DirectionChangeCriterionResult(double.NaN, SatisfiesCriterion: false);
        listIndex++;
        continue;
      }

      IRainflowCycleCount cycle = cycleCountsForPoint[_cycleCounterIndex];
      DirectionChangeCriterionResult perPoint = ComputeForResultPoint(allAngles, cycle.CycleIndices, _halfBandDeg);
      result[resultPointId] = perPoint;
      listIndex++;
    }

    return result;
  }

  /// <summary>
  /// For a given result point: iterate every half-cycle (from, to) and compute the shortest circular
  /// distance |θ_to - θ_from| between the two PS turning points. Returns max-|Δθ| across cycles.
  /// </summary>
  public static DirectionChangeCriterionResult ComputeForResultPoint(
    IReadOnlyList<double> allAngles,
    List<(int fromIndex, int toIndex)> cycleIndices,
    double halfBandDeg)
  {
    // An empty or null cycle list passes with a change of 0, because there is nothing to test.
    if (cycleIndices is null || cycleIndices.Count == 0)
    {
      // No cycles on this result point — nothing to test.
      return new DirectionChangeCriterionResult(MaxExcursionDeg: 0.0, SatisfiesCriterion: true);
    }

    double dcMax = 0.0;

    foreach ((int fromIndex, int toIndex) in cycleIndices)
    {
      // Cycles whose indices fall outside the angle list are skipped silently, so they cannot
      // raise dcMax.
      if (fromIndex < 0 || fromIndex >= allAngles.Count || toIndex < 0 || toIndex >= allAngles.Count)
        continue;

      double theta1 = allAngles[fromIndex];
      double theta2 = allAngles[toIndex];

      double delta = CircularDistance(theta1, theta2);

      if (delta > dcMax)
      {
        dcMax = delta;
      }
    }

    // The 1e-9 tolerance lets a change exactly at the band limit pass despite rounding.
    bool passes = dcMax <= halfBandDeg + 1e-9;

    return new DirectionChangeCriterionResult(dcMax, passes);
  }

  /// <summary>
  /// Shortest arc distance between two angles in degrees.
  /// </summary>
  private static double CircularDistance(double a, double b)
  {
    // This assumes the inputs lie within one turn. For example, 350° and 10° give |−340| → 20°.
    double diff = Math.Abs(a - b);
    return diff > 180.0 ? 360.0 - diff : diff;
  }
}
