using System;

namespace MELVENIX.Sesam.Core.Messages;

/// <summary>
/// A record holding options for the execution of a fatigue analysis.
/// </summary>
public class FatigueExecutionOptions : PostProcessingAnalysisOptions
{
    /// <summary>
    /// The degree of parallelism to use for peak-and-valley and time series export.
    /// </summary>
    public int DegreeOfParallelismPeakAndValley { get; set; } = Environment.ProcessorCount;
    
    /// <summary>
    /// True if hot-spot based fatigue should be performed, false if only screening based should be performed
    /// </summary>
    public bool CheckHotSpots { get; set; }
    
    /// <summary>
    /// True if screening should be performed before checking hot spots.
    /// </summary>
    public bool Screen { get; set; }
    
    /// <summary>
    /// The workflow type that should be run, default is <see cref="FatigueAnalysisWorkflows.None"/>.
    /// </summary>
    public FatigueAnalysisWorkflows WorkflowType { get; set; }

    /// <summary>
    /// True if element stresses should be exported to CSV.
    /// </summary>
    public bool ElementStressToCsv { get; set; }

    /// <summary>
    /// Path to the user defined SN-curves used by SESTRA (relative to the analysis root).
    /// </summary>
    public string? UserDefinedSnCurvesPath { get; set; }
  
    /// <summary>
    /// Path to the pre-defined SN-curves used by SESTRA.
    /// </summary>
    public string? SnCurvesPath { get; set; }

    /// <summary>
    /// True to write displacements to disk to save memory.
    /// </summary>
    public bool DisplacementOnDisk { get; set; }
}
