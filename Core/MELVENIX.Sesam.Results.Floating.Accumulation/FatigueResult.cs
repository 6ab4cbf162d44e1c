using MELVENIX.Sesam.Results.Floating.Core;

namespace MELVENIX.Sesam.Results.Floating.Accumulation;

/// <summary>
/// Fatigue result for a single check point from one load case.
/// </summary>
/// <typeparam name="TLoadCase">The type representing a load case definition.</typeparam>
public class FatigueResult<TLoadCase> : IFatigueResult<TLoadCase>
    where TLoadCase : ILoadCase
{
    /// <summary>
    /// The load case these results were read from.
    /// </summary>
    public TLoadCase LoadCaseData { get; set; } = default!;

    /// <summary>
    /// The check point these results belong to.
    /// </summary>
    public ISesamCheckPoint CheckPoint { get; set; } = default!;

    /// <summary>
    /// Fatigue damage and hot spot stress values for this check point.
    /// </summary>
    public FatigueData FatigueData { get; set; } = default!;
}
