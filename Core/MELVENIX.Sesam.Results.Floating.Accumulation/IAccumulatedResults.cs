using MELVENIX.Sesam.Results.Floating.Core;

namespace MELVENIX.Sesam.Results.Floating.Accumulation;

/// <summary>
/// Defines the accumulated results for a specific check point, combining results from all load cases.
/// </summary>
/// <typeparam name="TLoadCase">The type representing a load case definition.</typeparam>
public interface IAccumulatedResults<TLoadCase>
    where TLoadCase : ILoadCase
{
    /// <summary>
    /// The load case with the worst (largest) damage for this check point.
    /// </summary>
    TLoadCase WorstLoadCase { get; set; }

    /// <summary>
    /// The check point these results belong to.
    /// </summary>
    ISesamCheckPoint CheckPoint { get; set; }

    /// <summary>
    /// Accumulated fatigue data for this check point.
    /// </summary>
    AccumulatedFatigueData Fatigue { get; set; }
}
