namespace MELVENIX.Sesam.Results.Floating.Accumulation;

/// <summary>
/// Represents a load case definition used for reading and accumulating floating integrity fatigue results.
/// </summary>
public interface ILoadCase
{
    /// <summary>
    /// Determines whether this load case is included in accumulated results.
    /// </summary>
    bool IsSelected { get; init; }

    /// <summary>
    /// Load case name.
    /// </summary>
    string Name { get; init; }

    /// <summary>
    /// Simulation start time [hr].
    /// </summary>
    double StartTime { get; init; }

    /// <summary>
    /// Simulation end time [hr].
    /// </summary>
    double EndTime { get; init; }

    /// <summary>
    /// Simulation length [hr].
    /// </summary>
    double SimulationLength { get; init; }

    /// <summary>
    /// Number of occurrences of this load case.
    /// </summary>
    double NumberOfOccurrences { get; init; }

    /// <summary>
    /// File name and path to SESAM fatigue results file.
    /// </summary>
    string ResultsFilePath { get; init; }
}
