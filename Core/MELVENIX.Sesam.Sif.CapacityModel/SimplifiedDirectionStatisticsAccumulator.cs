/*
 * Implements the simplified direction-statistics method by passing each direction to a
 * principal-stress angle monitor and reading every statistic back from it. The angle-analysis
 * result is always null.
 */
using System;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// DirectionStatisticsMethod.Simplified accumulator: wraps an IPrincipalStressAngle
/// and exposes ONLY the simplified statistics - no AngleAnalysisResult.
/// </summary>
internal sealed class SimplifiedDirectionStatisticsAccumulator : IDirectionStatisticsAccumulator
{
    private readonly IPrincipalStressAngle _monitor;

    /// <summary>
    /// 9 buckets of 20 degrees span 180 degrees in total.
    /// </summary>
    public SimplifiedDirectionStatisticsAccumulator(double[] referenceVector)
    {
        // Fixed settings for the simplified method: 9 buckets of 20 degrees.
        _monitor = PrincipalStressAngleFactory.Create(
            referenceVector,
            numberOfBuckets: 9,
            sizeOfBucket: 20.0);
    }

    public DirectionStatisticsMethod Method => DirectionStatisticsMethod.Simplified;

    /// <summary>
    /// Count is whatever the monitor has accumulated; this class keeps no count of its own.
    /// </summary>
    public int Count => _monitor.NumberOfAnglesAccumulated;

    /// <summary>
    /// principalStress is ignored: only the direction is forwarded, tagged as VectorDimension.Two.
    /// </summary>
    public void Accumulate(double[] direction, double principalStress)
    {
        _monitor.Accumulate(direction, IPrincipalStressAngle.VectorDimension.Two);
    }

    public double GetDominantAngleDeg() => _monitor.GetMidpointAngleOfMaxCountBucket();

    public double GetConcentrationPercent() => _monitor.ComputePercentageAroundMaxCountBucket();

    public double GetWeightedAverageAngleDeg() => _monitor.ComputeWeightedAverageAngle();

    public double GetAngleRangeMinDeg() => _monitor.AngleDegreesMin;

    public double GetAngleRangeMaxDeg() => _monitor.AngleDegreesMax;

    public string GetSummary() =>
        $"DirectionStatisticsMethod: {Method}{Environment.NewLine}" +
        PrincipalStressAngle.GetMonitoringSummary(_monitor);

    /// <summary>
    /// Returns the live monitor itself, so a caller reads the same state that later Accumulate
    /// calls change.
    /// </summary>
    public IPrincipalStressAngle? SimplifiedResult => _monitor;

    public IAngleAnalysis? AngleAnalysisResult => null;
}
