namespace MELVENIX.SesamX.SesamWorkflows.Concepts.ExecutionModel;

/// <summary>
/// Configuration for analysis execution containing all parameters
/// needed for response reconstruction and analysis execution.
/// </summary>
/// <param name="ResponseReconstruction">Whether response reconstruction is included in analysis</param>
/// <param name="GenerateResultsInterfaceFile">Whether a results interface file should be prepared</param>
/// <param name="WorkingDirectory">Working directory used for output</param>
/// <param name="DegreeOfParallelism">Maximum number of simultaneous executions</param>
public record AnalysisExecutionConfiguration(
    bool ResponseReconstruction,
    bool GenerateResultsInterfaceFile,
    string WorkingDirectory,
    int DegreeOfParallelism,
    bool? IncludeWaveResponseDriftMotionCorrection,
    double? TimeStep = default,
    int? Steps = default)
{
   /// <summary>
	/// Gets the effective output directory, falling back to working directory if output directory is not specified
	/// </summary>
	public  string GetOutputDirectory(string? dlcWorkingDirectory)
	{
		// Example: null or "" returns WorkingDirectory; "run/dlc1" returns "run/dlc1" unchanged.
		if (string.IsNullOrEmpty(dlcWorkingDirectory))
		{
			return WorkingDirectory;
		}
		return dlcWorkingDirectory;
	}
};
