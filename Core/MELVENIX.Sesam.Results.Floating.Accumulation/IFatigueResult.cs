using MELVENIX.Sesam.Results.Floating.Core;

namespace MELVENIX.Sesam.Results.Floating.Accumulation;

/// <summary>
/// Represents a fatigue result for a specific check point from a single load case.
/// Contains the load case it belongs to, the check point it represents, and the associated fatigue data.
/// </summary>
/// <typeparam name="TLoadCase">The type representing a load case definition.</typeparam>
public interface IFatigueResult<TLoadCase>
    where TLoadCase : ILoadCase
{
    /// <summary>
    /// The load case these results were read from.
    /// </summary>
    TLoadCase LoadCaseData { get; set; }

    /// <summary>
    /// The check point these results belong to.
    /// </summary>
    ISesamCheckPoint CheckPoint { get; set; }

    /// <summary>
    /// Fatigue damage data for this check point.
    /// </summary>
    FatigueData FatigueData { get; set; }
}
