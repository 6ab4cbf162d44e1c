namespace MELVENIX.Sesam.Core.Messages;

/// <summary>
/// Options for ULS analysis execution.
/// </summary>
public class UlsAnalysisOptions : PostProcessingAnalysisOptions
{
    //Workflow
    /// <summary>
    /// Type of analysis workflow.
    /// </summary>
    public UlsAnalysisWorkflows WorkflowType { get; set; }

    /// <summary>
    /// Settigns for output of results.
    /// </summary>
    public ResultOutputConfiguration ResultOutputConfiguration { get; set; } = new();

    /// <summary>
    /// If true, OBBEBEX-RP-C204 analysis will be executed on resulting files read from disk instead of
    /// inmemory results.
    /// </summary>
    public bool RunFromResultsOnDisk { get; set; }

    /// <summary>
    /// If true, results from an internal results can will be stored to a temporary cache-folder.
    /// If false, OBBEBEX-RP-C204 analysis will be executed on inmemory results.
    /// </summary>
    public bool StoreAllResultsToCache { get; set; }
}
