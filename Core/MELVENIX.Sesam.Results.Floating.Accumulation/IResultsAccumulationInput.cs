using MELVENIX.Sesam.Results.Floating.Core;

namespace MELVENIX.Sesam.Results.Floating.Accumulation;

/// <summary>
/// Defines input parameters needed to read and accumulate fatigue results from SESAM.
/// </summary>
/// <typeparam name="TLoadCase">The type representing a load case definition.</typeparam>
public interface IResultsAccumulationInput<TLoadCase>
    where TLoadCase : ILoadCase
{
    /// <summary>
    /// Indicates whether results are for element screening or hot spots.
    /// </summary>
    FloatingFlsReportType FloatingFlsReportType { get; init; }

    /// <summary>
    /// Specifies how to determine the occurrence factor to use when accumulating the results
    /// from one load case.
    /// </summary>
    ProbabilityMode ProbabilityMode { get; init; }

    /// <summary>
    /// Time for accumulation when reading/accumulating results.
    /// If ProbabilityMode.Probability: specify time for accumulation (h).
    /// </summary>
    double? AccumulationTime { get; init; }

    /// <summary>
    /// If true, only selected load cases are taken into account when summing
    /// occurrences with ProbabilityMode.RelativeOccurrence or .Probability.
    /// </summary>
    bool? SumProbabilitiesForSelectedOnly { get; init; }

    /// <summary>
    /// The path to the capacity file to use when reading results.
    /// </summary>
    string CapacityFilePath { get; init; }

    /// <summary>
    /// The load cases to include in the calculations.
    /// </summary>
    IList<TLoadCase> LoadCases { get; init; }
}
