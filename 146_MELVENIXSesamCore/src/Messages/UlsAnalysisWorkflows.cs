namespace MELVENIX.Sesam.Core.Messages;

/// <summary>
/// The allowed workflows for an ULS analysis.  As in what code checks to run ULS/ALS, figure 2-6 in doc/SESAM_UlsCode.pdf
/// </summary>
public enum UlsAnalysisWorkflows
{
  /// <summary>
  /// No analysis should be run
  /// </summary>
  None,

  /// <summary>
  /// Simplified analysis, no usages needs to be computed when running Simplified workflow
  /// </summary>
  Simplified,
  
  /// <summary>
  /// The full analysis with local usages
  /// </summary>
  Full
}
