/*
 * Maps a DirectionStatisticsMethod to a new direction-statistics accumulator, creating a fresh
 * instance on each call.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Factory for creating <see cref="IDirectionStatisticsAccumulator"/> instances
/// based on the specified <see cref="DirectionStatisticsMethod"/>.
/// </summary>
public sealed class DirectionStatisticsAccumulatorFactory
    : IDirectionStatisticsAccumulatorFactory
{
    /// <inheritdoc />
    public IDirectionStatisticsAccumulator Create(DirectionStatisticsMethod method, double[] referenceVector)
    {
        // Only DefaultMethod receives referenceVector; the two angle-analysis accumulators are
        // built without it. Any other value, such as an undefined cast integer, throws
        // ArgumentOutOfRangeException.
        return method switch
        {
            DirectionStatisticsMethod.DefaultMethod =>
                new SimplifiedDirectionStatisticsAccumulator(referenceVector),

            DirectionStatisticsMethod.Angle9Method =>
                new AngleAnalysisDirectionStatisticsAccumulator(),

            DirectionStatisticsMethod.Angle9MethodFlipAlpha =>
                new AngleAnalysisFlipDirectionStatisticsAccumulator(),

            _ => throw new ArgumentOutOfRangeException(nameof(method), method,
                $"Unknown {nameof(DirectionStatisticsMethod)}: {method}")
        };
    }
}
