using System.Text.Json.Serialization;
using MELVENIX.Sesam.Results.Floating.Core;

namespace MELVENIX.Sesam.Results.Floating.Accumulation;

/// <summary>
/// Input parameters needed to read and accumulate fatigue results from SESAM.
/// </summary>
/// <typeparam name="TLoadCase">The type representing a load case definition.</typeparam>
public class ResultsAccumulationInput<TLoadCase> : IResultsAccumulationInput<TLoadCase>
    where TLoadCase : ILoadCase
{
    /// <summary>
    /// Indicates whether the fatigue report is for hot spots or element screening.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public FloatingFlsReportType FloatingFlsReportType { get; init; }

    /// <summary>
    /// Specifies how to determine the occurrence factor to use when accumulating the results
    /// from one load case. ProbabilityMode.RelativeOccurrence
    /// calculates the occurrence factor as:
    /// occurrence factor = (time in load case/total simulation time) * (number of occurrences/AccumulationTime)
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public ProbabilityMode ProbabilityMode { get; init; }

    /// <summary>
    /// Time for accumulation when reading/accumulating results.
    /// If ProbabilityMode.Probability: specify time for accumulation (h)
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public double? AccumulationTime { get; init; }

    /// <summary>
    /// If true, only selected load cases are taken into account when summing
    /// occurrences with ProbabilityMode.RelativeOccurrence or .Probability.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public bool? SumProbabilitiesForSelectedOnly { get; init; }

    /// <summary>
    /// The path to the capacity file to use when reading results.
    /// </summary>
    public string CapacityFilePath { get; init; } = default!;

    /// <summary>
    /// The load cases to include in the calculations.
    /// </summary>
    public IList<TLoadCase> LoadCases { get; init; } = default!;
}
