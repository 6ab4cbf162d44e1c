namespace MELVENIX.Sesam.RecTool.RecTool1;

/// <summary>
/// Represents the configuration options for the RecTool workflow.
/// </summary>
public class RecToolWorkflowInput
{
    /// <summary>
    /// Gets or sets the name of the model file to be processed by the workflow.
    /// </summary>
    public string? ModelFileName { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the workflow should initialize time stepping collectors during the 2D simulation.
    /// </summary>
    public bool InitializeForTimeStepping { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the global options should preload and/or use a GPU device for all analysis steps.
    /// If a GPU device is unavailable, a fallback CPU process is used.
    /// </summary>
    public bool GPU { get;set; }

    /// <summary>
    /// Gets or sets a value indicating whether the loading step of analysis data uses multithreading. Default is <c>true</c>.
    /// </summary>
    public bool MultithreadedLoading { get; set; } = true;

    /// <summary>
    /// Gets or sets a value indicating whether the reconstruction step of analysis data uses multithreading.
    /// </summary>
    public bool MultithreadedReconstruction{ get; set; } 

    /// <summary>
    /// Gets or sets a value indicating whether the workflow should, by default, initialize time series results.
    /// </summary>
    public bool InitializeForTimeSeries{ get; set; } = true;
}
