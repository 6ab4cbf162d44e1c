using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Factory for creating <see cref="IDirectionChangeCriterionStrategy"/> instances
/// based on the specified <see cref="DirectionChangeCriterionMethod"/>.
/// </summary>
public static class DirectionChangeCriterionStrategyFactory
{
    /// <summary>
    /// Create a direction change criterion strategy based on the specified method.
    /// </summary>
    /// <param name="method">
    /// The calculation method to use for directional change criterion (MELVENIX-RP-C203 Criterion 1):
    /// <list type="bullet">
    ///   <item><description><see cref="DirectionChangeCriterionMethod.TimeSeries"/>: Analyze time-series data for direction changes</description></item>
    ///   <item><description><see cref="DirectionChangeCriterionMethod.HighTimeResolution"/>: Same strategy as TimeSeries</description></item>
    ///   <item><description><see cref="DirectionChangeCriterionMethod.PerCycle"/>: Evaluate direction changes per cycle with a 10° angle limit</description></item>
    /// </list>
    /// </param>
    /// <returns>An <see cref="IDirectionChangeCriterionStrategy"/> instance configured for the specified method.</returns>
    /// <exception cref="ArgumentOutOfRangeException">
    /// Thrown when an unknown <see cref="DirectionChangeCriterionMethod"/> value is passed.
    /// </exception>
    public static IDirectionChangeCriterionStrategy Create(DirectionChangeCriterionMethod method)
    {
        // TimeSeries and HighTimeResolution map to the same strategy type, so choosing between
        // them changes nothing here.
        return method switch
        {
            DirectionChangeCriterionMethod.TimeSeries =>
                new TimeSeriesDirectionChangeCriterionStrategy(),

            DirectionChangeCriterionMethod.HighTimeResolution =>
                new TimeSeriesDirectionChangeCriterionStrategy(),

            DirectionChangeCriterionMethod.PerCycle =>
                new PerCycleDirectionChangeCriterionStrategy(halfBandDeg: 10.0),

            _ => throw new ArgumentOutOfRangeException(nameof(method), method,
                "Unknown direction change criterion method.")
        };
    }
}
