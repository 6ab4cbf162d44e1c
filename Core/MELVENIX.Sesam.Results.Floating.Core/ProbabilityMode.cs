namespace MELVENIX.Sesam.Results.Floating.Core;

/// <summary>
/// Specifies how to determine the occurrence factor when accumulating
/// fatigue results from multiple load cases.
/// </summary>
public enum ProbabilityMode
{
    /// <summary>Use absolute occurrence: number_of_occurrences / accumulationtime.</summary>
    AbsoluteOccurrence,

    /// <summary>Relative occurrence: (time_simulation/total_time) * (number_of_occurrences/accumulationtime)</summary>
    RelativeOccurrence,

    /// <summary>Probability</summary>
    Probability,
}
