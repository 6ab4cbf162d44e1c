namespace MELVENIX.Sesam.Core.Messages;

/// <summary>
/// Options for how the results should be output
/// </summary>
public struct ResultOutputConfiguration
{
  /// <summary>
  /// True if output of All usage factors, false otherwise.
  /// </summary>
  public bool UsageFactorsOnly { get; set; }

  /// <summary>
  /// The threshold for which usage factors to export.
  /// </summary>
  public double ResultOutputUfThreshold { get; set; }

  /// <summary>
  /// True if we want max result values, false otherwise.
  /// </summary>
  public bool MaxResult { get; set; }
}
