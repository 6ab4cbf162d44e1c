namespace MELVENIX.Sesam.Core.Messages;

/// <summary>
/// A record containing the options for an ULS analysis.
/// </summary>
public class UlsAnalysisOptions : PostProcessingAnalysisOptions
{
  /// <summary>
  /// The analysis workflow to be used, as in what type of code checks to run ULS/ALS, figure 2-6 in doc/SESAM_UlsCode.pdf
  /// </summary>
  public UlsAnalysisWorkflows WorkflowType { get; set; }

  /// <summary>
  /// The configuration of what to output in the ExpandedResults.xml.
  /// </summary>
  public ResultOutputConfiguration ResultOutputConfiguration { get; set; }

  /// <summary>
  /// Reconstruction options, on or off.
  /// </summary>
  public new UlsReconstructionOptions ReconstructionOptions { get; set; }

  /// <summary>
  /// Determines if we should run from existing results on disk
  /// </summary>
  public bool RunFromResultsOnDisk { get; set; }

}
