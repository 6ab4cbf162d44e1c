using MELVENIX.Sesam.Results.Floating.Core;

namespace MELVENIX.Sesam.Results.Floating.Accumulation;

/// <summary>
/// Accumulated results per check point, combining results from all load cases.
/// </summary>
/// <typeparam name="TLoadCase">The type representing a load case definition.</typeparam>
public class AccumulatedResults<TLoadCase> : IAccumulatedResults<TLoadCase>
    where TLoadCase : ILoadCase
{
    /// <summary>
    /// The load case producing the worst (highest) damage for this check point.
    /// </summary>
    public TLoadCase WorstLoadCase { get; set; } = default!;

    /// <summary>
    /// The check point these results belong to.
    /// </summary>
    public ISesamCheckPoint CheckPoint { get; set; } = default!;

    /// <summary>
    /// Accumulated fatigue results for this check point.
    /// </summary>
    public AccumulatedFatigueData Fatigue { get; set; } = default!;
}
