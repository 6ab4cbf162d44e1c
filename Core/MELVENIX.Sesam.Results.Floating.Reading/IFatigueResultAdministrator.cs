using System.Collections.Generic;

namespace MELVENIX.Sesam.Results.Floating.Reading;

/// <summary>
/// Reads fatigue results from a Sesam result file for a single load case.
/// </summary>
/// <typeparam name="T">The type used to store fatigue data per check point.</typeparam>
public interface IFatigueResultAdministrator<T>
{
    /// <summary>
    /// Reads fatigue results from the Sesam result file, applying the given occurrence factor
    /// to scale damage or stress values.
    /// </summary>
    /// <param name="occurrenceFactor">Factor used to scale damage or stress values per load case.</param>
    /// <returns>A dictionary mapping hot spot ID to fatigue data.</returns>
    Dictionary<int, T> ReadResults(double occurrenceFactor);

    /// <summary>
    /// Reads fatigue results from the Sesam result file, applying the given occurrence factor,
    /// and aggregates them with previously read results.
    /// </summary>
    /// <param name="damageResults">Previously read damage results to aggregate with.</param>
    /// <param name="occurrenceFactor">Factor used to scale damage or stress values per load case.</param>
    void ReadResultsAndAggregateWith(Dictionary<int, T> damageResults, double occurrenceFactor);
}
