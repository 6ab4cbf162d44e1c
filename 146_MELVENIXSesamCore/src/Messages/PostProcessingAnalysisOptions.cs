namespace MELVENIX.Sesam.Core.Messages;

/// <summary>
/// A record containing the options to be used for the execution of a post processing analysis.
/// </summary>
public class PostProcessingAnalysisOptions
{
  /// <summary>
  /// Absolute path to the project's root.
  /// </summary>
  public string? InputRootDirectory { get; set; }

  /// <summary>
  /// Path to where the results are again stored.  Should be on a local disk.
  /// </summary>
  public string? WorkingDirectory { get; set; }

  /// <summary>
  /// True if verbose logging is wanted.
  /// </summary>
  public bool VerboseLogging { get; set; }

  /// <summary>
  /// True if reconstruction of linearised finite element results is wanted.
  /// </summary>
  public bool Reconstruction { get; set; }

  /// <summary>
  /// Options of how to perform the reconstruction.
  /// </summary>
  public ReconstructionSettings? ReconstructionOptions { get; set; } 

  /// <summary>
  /// Degree of parallelism to use for the loads export.
  /// </summary>
  public int DegreeOfParallelism { get; set; } = 2;
  
  /// <summary>
  /// Reconstruction settings to be used. See SRU950 in rec2bin documentation for more information.
  /// </summary>
  public class ReconstructionSettings
  {
    /// <summary>
    /// Number of reconstruction threads to use.
    /// </summary>
    public int NumberOfReconstructionThreads { get; set; } = 1;
  }
}
