using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Options that control which analysis data sections are written when saving check point results.
/// Allows callers to limit the amount of data transferred when only a subset is needed,
/// for example when writing rainflow stress ranges independently of the FE response model,
/// or when only stress history or turning-point details are needed.
/// </summary>
public sealed class CheckPointAnalysisDataOptions : ICheckPointAnalysisDataOptions
{
  /// <summary>
  /// Gets or sets a value indicating whether stress-range data (<c>RDSTRRES</c>) should be written.
  /// Defaults to <c>false</c>; callers must explicitly opt in.
  /// </summary>
  public bool WriteStressRanges { get; init; }

  /// <summary>
  /// Gets or sets a value indicating whether stress-line data (<c>RDSTRLIN</c>) should be written.
  /// Defaults to <c>false</c>.
  /// </summary>
  public bool WriteStressHistories { get; init; }

  /// <summary>
  /// Gets or sets a value indicating whether turning-point data (<c>RDSTRTRP</c>) should be written.
  /// Defaults to <c>false</c>.
  /// </summary>
  public bool WriteTurningPointHistories { get; init; }

  /// <summary>
  /// Gets a value that omits all analysis data sections.
  /// Use this when only summary and damages are required.
  /// </summary>
  public static CheckPointAnalysisDataOptions None =>
    new();

  /// <summary>
  /// Gets a value that writes all analysis data sections.
  /// </summary>
  public static CheckPointAnalysisDataOptions All =>
    new()
    {
      WriteStressRanges = true,
      WriteStressHistories = true,
      WriteTurningPointHistories = true,
    };

  /// <summary>
  /// Gets a value that writes only <c>RDSTRRES</c> records.
  /// </summary>
  public static CheckPointAnalysisDataOptions StressRangesOnly =>
    new()
    {
      WriteStressRanges = true,
    };

  /// <summary>
  /// Gets a value that writes only <c>RDSTRLIN</c> records.
  /// </summary>
  public static CheckPointAnalysisDataOptions StressHistoriesOnly =>
    new()
    {
      WriteStressHistories = true,
    };

  /// <summary>
  /// Gets a value that writes only <c>RDSTRTRP</c> records.
  /// </summary>
  public static CheckPointAnalysisDataOptions TurningPointHistoriesOnly =>
    new()
    {
      WriteTurningPointHistories = true,
    };
}
