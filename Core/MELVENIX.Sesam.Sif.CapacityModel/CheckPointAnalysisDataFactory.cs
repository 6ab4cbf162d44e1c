using System;
using System.Collections.Generic;

using MELVENIX.Sesam.SifApi.CapacityModel;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// <para>
/// Static factory that creates an <see cref="ICheckPointAnalysisData"/> instance from the
/// accumulated rainflow cycle counts, stress histories and turning-point histories of a
/// single HotSpot stress line (<c>RDSTRLIN</c>).
/// </para>
/// </summary>
public static class CheckPointAnalysisDataFactory
{
  /// <summary>
  /// Creates an <see cref="ICheckPointAnalysisData"/> instance from the accumulated results
  /// of a single HotSpot stress line.
  /// </summary>
  /// <param name="elementNumber">External Sesam element number.</param>
  /// <param name="elementCheck">Element check type.</param>
  /// <param name="side">Check point side for this stress line.</param>
  /// <param name="accumulator">
  /// Rainflow cycle count accumulator for this stress line.
  /// </param>
  /// <param name="resultPointNumbers">
  /// 1-based result-point index for each accumulator, in the same 0-based order as
  /// <paramref name="accumulator"/>.  Written as the result point number of each stress-range entry.
  /// </param>
  /// <param name="stressHistoryAccumulator">
  /// Stress history accumulator for this element, or <c>null</c> to omit stress histories.
  /// </param>
  /// <param name="indexToNumber">
  /// Mapping from flat 0-based position to 1-based result-point number.  When <c>null</c>,
  /// stress histories and turning-point histories are omitted.
  /// </param>
  /// <param name="turningPointHistoryAccumulator">
  /// Turning-point history accumulator for this element, or <c>null</c> to omit turning-point
  /// histories.
  /// </param>
  /// <param name="writeStressRanges">
  /// When <c>true</c> (default), converts rainflow cycle counts to
  /// <see cref="ResultPointStressRanges"/>.  Pass <c>false</c> to skip this work when
  /// only stress histories or turning-point histories are needed.
  /// </param>
  /// <returns>A populated <see cref="ICheckPointAnalysisData"/> instance.</returns>
  /// <exception cref="ArgumentNullException">
  /// <paramref name="accumulator"/> or <paramref name="resultPointNumbers"/> is <c>null</c>.
  /// </exception>
  /// <exception cref="ArgumentException">
  /// The number of result point numbers does not match the number of accumulator entries.
  /// </exception>
  public static ICheckPointAnalysisData Create(
    int elementNumber,
    SesamFatigueElementCheck elementCheck,
    SesamFatigueCheckPointSide side,
    IRainflowCycleCountElementAccumulator accumulator,
    IReadOnlyList<int> resultPointNumbers,
    IStressHistoryAccumulator? stressHistoryAccumulator = null,
    IReadOnlyDictionary<int, int>? indexToNumber = null,
    ITurningPointHistoryAccumulator? turningPointHistoryAccumulator = null,
    bool writeStressRanges = true)
  {
    if (accumulator == null)
    {
      throw new ArgumentNullException(nameof(accumulator));
    }
    if (resultPointNumbers == null)
    {
      throw new ArgumentNullException(nameof(resultPointNumbers));
    }

    // The rainflowCycleCounts outer list index equals the 0-based position in the flat
    // collection.  The number of entries must match; if it does not the caller has an internal bug.
    var rainflowCycleCounts = accumulator.RainflowCycleCounts;
    // This check runs even when writeStressRanges is false, so a length mismatch throws whether or
    // not ranges are written.
    if (resultPointNumbers.Count != rainflowCycleCounts.Count)
    {
      throw new ArgumentException(
        $"The number of result point numbers ({resultPointNumbers.Count}) " +
        $"does not match the number of rainflow cycle count entries ({rainflowCycleCounts.Count}).",
        nameof(resultPointNumbers));
    }

    var stressRanges = new List<ResultPointStressRanges>();
    if (writeStressRanges)
    {
      for (int resultPointPosition = 0; resultPointPosition < rainflowCycleCounts.Count; resultPointPosition++)
      {
        var resultPointNumber = resultPointNumbers[resultPointPosition];
        // cycleIndex restarts at zero for each result point, so the pair (resultPointNumber,
        // cycle) identifies an entry.
        int cycleIndex = 0;
        foreach (var cycleCount in rainflowCycleCounts[resultPointPosition])
        {
          var sourceCycles = cycleCount.Cycles;
          // Copies the cycles as (range, count), so the stored entry does not share the
          // accumulator's list of (count, range).
          var cycles = new List<(double Range, double Cycles)>(sourceCycles.Count);
          cycles.AddRange(sourceCycles.Select(c => (c.Item2, c.Item1)));
          stressRanges.Add(new ResultPointStressRanges(
            ResultPointNumber: resultPointNumber,
            PrincipalStressComponent: cycleIndex + 1,
            Cycles: cycles));
          cycleIndex++;
        }
      }
    }

    // Both the accumulator and indexToNumber must be non-null. If either is missing, an empty
    // array is used instead of null.
    var stressHistories = stressHistoryAccumulator != null && indexToNumber != null
      ? stressHistoryAccumulator.GetStressHistories(indexToNumber)
      : Array.Empty<ResultPointStressHistory>();

    // The same rule applies as for stress histories, so a null indexToNumber suppresses both
    // history sections.
    var turningPointHistories = turningPointHistoryAccumulator != null && indexToNumber != null
      ? turningPointHistoryAccumulator.GetTurningPointHistories(indexToNumber)
      : Array.Empty<ResultPointTurningPointHistory>();

    return new CheckPointAnalysisData(
      elementNumber: elementNumber,
      elementCheck: elementCheck,
      side: side,
      stressRanges: stressRanges,
      stressHistories: stressHistories,
      turningPointHistories: turningPointHistories);
  }
}
