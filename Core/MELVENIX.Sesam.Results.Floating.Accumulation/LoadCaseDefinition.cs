namespace MELVENIX.Sesam.Results.Floating.Accumulation;

/// <summary>
/// Determines a load case with its duration time (hrs), occurrence time (hrs) and results file.
/// </summary>
public class LoadCaseDefinition : ILoadCase
{
    /// <summary>
    /// Selected for accumulation (true) or not (false).
    /// If true, accumulated results appear with this load case.
    /// If false, this load case shows up in the complete list and appears with worst accumulated load case.
    /// </summary>
    public bool IsSelected { get; init; }

    /// <summary>
    /// Load case name.
    /// </summary>
    public string Name { get; init; } = default!;

    /// <summary>
    /// Simulation start time [hr].
    /// </summary>
    public double StartTime { get; init; }

    /// <summary>
    /// Simulation end time [hr].
    /// </summary>
    public double EndTime { get; init; }

    /// <summary>
    /// Simulation length [hr].
    /// </summary>
    public double SimulationLength { get; init; }

    /// <summary>
    /// Number of occurrences of this load case.
    /// </summary>
    public double NumberOfOccurrences { get; init; }

    /// <summary>
    /// File name and path to SESAM fatigue results file.
    /// </summary>
    public string ResultsFilePath { get; init; } = default!;
}
