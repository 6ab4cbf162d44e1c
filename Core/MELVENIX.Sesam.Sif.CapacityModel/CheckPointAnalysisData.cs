using System;
using System.Collections.Generic;

using MELVENIX.Sesam.SifApi.CapacityModel;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// <para>
/// Holds the flattened analysis data for a single fatigue check point.  Each entry in
/// <see cref="StressRanges"/>, <see cref="StressHistories"/> and
/// <see cref="TurningPointHistories"/> corresponds to either a result point
/// (for <c>RDSTRRES</c> records) or a flat stress-line position (for <c>RDSTRLIN</c>
/// records).
/// </para>
/// </summary>
public sealed class CheckPointAnalysisData : ICheckPointAnalysisData
{
  /// <summary>
  /// Initialises a new <see cref="CheckPointAnalysisData"/> instance.
  /// </summary>
  /// <param name="elementNumber">External Sesam element number.</param>
  /// <param name="elementCheck">Element check type code.</param>
  /// <param name="side">Check point side.</param>
  /// <param name="stressRanges">Raw stress-range data, one entry per flat position per cycle.</param>
  /// <param name="stressHistories">Time-resolved stress histories, one entry per flat position.</param>
  /// <param name="turningPointHistories">Turning-point head/IP/tail rows, one entry per flat position.</param>
  public CheckPointAnalysisData(
    int elementNumber,
    SesamFatigueElementCheck elementCheck,
    SesamFatigueCheckPointSide side,
    IReadOnlyList<ResultPointStressRanges> stressRanges,
    IReadOnlyList<ResultPointStressHistory> stressHistories,
    IReadOnlyList<ResultPointTurningPointHistory> turningPointHistories)
  {
    // The three lists are kept by reference and not copied, so later changes by the caller stay
    // visible through this instance.
    ElementNumber = elementNumber;
    ElementCheck = elementCheck;
    Side = side;
    // Empty lists are accepted, and the factory passes them when a section is not written. Only
    // null is rejected.
    StressRanges = stressRanges ?? throw new ArgumentNullException(nameof(stressRanges));
    StressHistories = stressHistories ?? throw new ArgumentNullException(nameof(stressHistories));
    TurningPointHistories = turningPointHistories ?? throw new ArgumentNullException(nameof(turningPointHistories));
  }

  /// <inheritdoc />
  public int ElementNumber { get; }

  /// <inheritdoc />
  public SesamFatigueElementCheck ElementCheck { get; }

  /// <inheritdoc />
  public SesamFatigueCheckPointSide Side { get; }

  /// <inheritdoc />
  public IReadOnlyList<ResultPointStressRanges> StressRanges { get; }

  /// <inheritdoc />
  public IReadOnlyList<ResultPointStressHistory> StressHistories { get; }

  /// <inheritdoc />
  public IReadOnlyList<ResultPointTurningPointHistory> TurningPointHistories { get; }
}
