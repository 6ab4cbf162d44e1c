namespace MELVENIX.Sesam.Core.Messages;

/// <summary>
/// A set of execution options for a backend analysis executor.
/// </summary>
public class PostProcessingAnalysisOptions
{
    /// <summary>
    /// The directory of where the input will be extracted from. If not specified, the default value is
    /// the WorkingDirectory. You need to provide the InputRootDirectory if your input has a custom folder hierarchy,
    /// since the backend doesn't know how to handle that .
    /// </summary>
    public string? InputRootDirectory { get; set; }

    /// <summary>
    /// Main working directory. All input is managed/extracted to this directory.
    /// </summary>
    public string? WorkingDirectory { get; set; }

    /// <summary>
    /// Verbose log output.
    /// </summary>
    public bool VerboseLogging { get; set; }

    /// <summary>
    /// Log to console even when not running in an interactive host
    /// </summary>
    public bool LogToConsole { get; set; }

    /// <summary>
    /// Enable progress reporting. Consider what is appropriate for the received progress-message.
    /// </summary>
    public bool ProgressReporting { get; set; }

    /// <summary>
    /// Should we execute reconstruction?
    /// </summary>
    public bool Reconstruction { get; set; }

    /// <summary>
    /// Global path to MELVENIX GL SESAM GeniE Sestra
    /// </summary>
    public string? SestraPath { get; set; }
    
    /// <summary>
    /// Reconstruction related settings
    /// </summary>
    public ReconstructionSettings? ReconstructionOptions { get; set; }

    /// <summary>
    /// Number of concurrent analysis processes
    /// </summary>
    public int DegreeOfParallelism { get; set; } = 2;
    
    /// <summary>
    /// Only read when Reconstruction is true. ReconstructionOptions is nullable, so a caller may
    /// leave it null and code reading NumberOfReconstructionThreads must handle that.
    /// </summary>
    public class ReconstructionSettings
    {
        /// <summary>
        /// Number of threads per reconstruction process
        /// </summary>
        public int NumberOfReconstructionThreads { get; set; } = 1;
    }
}
