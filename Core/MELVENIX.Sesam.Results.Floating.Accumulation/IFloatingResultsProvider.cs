using MELVENIX.Sesam.Results.Floating.Core;

namespace MELVENIX.Sesam.Results.Floating.Accumulation;

/// <summary>
/// Provides the main entry point for reading, accumulating, and filtering floating integrity
/// fatigue results from SESAM result files.
/// </summary>
public interface IFloatingResultsProvider
{
    /// <summary>
    /// Reads and accumulates fatigue results for the specified load cases, returning the worst
    /// combined damage per check point. Warnings about missing result files or load cases are
    /// returned separately.
    /// </summary>
    /// <typeparam name="TLoadCase">The type implementing <see cref="ILoadCase"/>.</typeparam>
    /// <param name="input">Input containing the load cases, capacity file, report type and probability mode.</param>
    /// <returns>
    /// A tuple with the accumulated results and a list of warning messages for missing files or load cases.
    /// </returns>
    Task<(List<IAccumulatedResults<TLoadCase>> accumulatedResults, List<string> warnings)> GetAccumulatedResultsAsync<TLoadCase>(
        IResultsAccumulationInput<TLoadCase> input)
        where TLoadCase : ILoadCase;

    /// <summary>
    /// Reads per-load-case fatigue results as well as accumulated worst-case results in a single operation.
    /// </summary>
    /// <typeparam name="TLoadCase">The type implementing <see cref="ILoadCase"/>.</typeparam>
    /// <param name="input">Input containing the load cases, capacity file, report type and probability mode.</param>
    /// <returns>
    /// A tuple containing: per-load-case fatigue results, accumulated results, and warning messages.
    /// </returns>
    Task<(List<IFatigueResult<TLoadCase>> fatigueResults, List<IAccumulatedResults<TLoadCase>> accumulatedResults, List<string> warnings)> GetCompleteResultsAsync<TLoadCase>(
        IResultsAccumulationInput<TLoadCase> input)
        where TLoadCase : ILoadCase;

    /// <summary>
    /// Reads per-load-case fatigue results from SESAM result files for all check points defined in
    /// the capacity file. Stress or damage values are scaled by the occurrence factor per load case.
    /// Missing files are reported as warnings without interrupting the read of remaining load cases.
    /// </summary>
    /// <typeparam name="TLoadCase">The type implementing <see cref="ILoadCase"/>.</typeparam>
    /// <param name="input">Input containing the load cases, capacity file, report type and probability mode.</param>
    /// <returns>
    /// A tuple with the fatigue results and a list of warning messages.
    /// </returns>
    Task<(List<IFatigueResult<TLoadCase>> fatigueResults, List<string> warnings)> ReadFatigueResultsFromFilesAsync<TLoadCase>(
        IResultsAccumulationInput<TLoadCase> input)
        where TLoadCase : ILoadCase;

    /// <summary>
    /// Accumulates fatigue results, combining damage across load cases and returning the
    /// dominating load case per check point.
    /// </summary>
    /// <typeparam name="TLoadCase">The type implementing <see cref="ILoadCase"/>.</typeparam>
    /// <param name="allFatigueResults">Fatigue results from all load cases.</param>
    /// <param name="floatingFlsReportType">Specifies if results are related to element screening or hot spots.</param>
    /// <returns>A list of accumulated results, one per check point.</returns>
    Task<List<IAccumulatedResults<TLoadCase>>> AccumulateResultsAsync<TLoadCase>(
        IEnumerable<IFatigueResult<TLoadCase>> allFatigueResults,
        FloatingFlsReportType floatingFlsReportType)
        where TLoadCase : ILoadCase;
}
