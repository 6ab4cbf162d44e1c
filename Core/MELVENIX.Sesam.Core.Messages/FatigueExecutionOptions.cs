namespace MELVENIX.Sesam.Core.Messages;

/// <summary>
/// A set of execution options for a backend analysis executor. So far only used for fatigue.
/// </summary>
public class FatigueExecutionOptions : PostProcessingAnalysisOptions
{
    /// <summary>
    /// If true, do hot spot refinement
    /// </summary>
    public bool CheckHotSpots { get; set; }

    /// <summary>
    /// If true, prescreen the input data
    /// </summary>
    public bool Screen { get; set; }

    /// <summary>
    /// The type of analysis workflow.
    /// </summary>
    public FatigueAnalysisWorkflows WorkflowType { get; set; }

    /// <summary>
    /// If true, element stress results are stored to disk as csv to be picked up by FediBench.
    /// Only supported for WP+SKL
    /// </summary>
    public bool ElementStressToCsv { get; set; }
    
    /// <summary>
    /// Absolute path to a folder containing files with user-defined SN curves
    /// </summary>
    public string? UserDefinedSnCurvesPath { get; set; }

    /// <summary>
    /// Absolute path to a folder containing SN curve setups for the "skl_wp_legacy" mode
    /// </summary>
    public string? SnCurvesPath { get; set; }
    
    /// <summary>
    /// If true, displacement data is stored on disk and MEXA will be run from disk instead of shared memory
    /// </summary>
    public bool DisplacementOnDisk { get; set; }
    
    /// <summary>
    /// Number of concurrent processes for screening peak and valley analysis
    /// </summary>
    public int DegreeOfParallelismPeakAndValley { get; set; } = Environment.ProcessorCount;
}
