/*
 * Adapts a default AngleAnalysis with 20° buckets to the accumulator interface, so every statistic
 * read here reflects all directions passed to Accumulate so far. The same instance is exposed
 * through AngleAnalysisResult.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// Accumulates direction vectors using an IAngleAnalysis instance, passing each
    /// direction on without altering its sign.
    /// </summary>
    internal sealed class AngleAnalysisDirectionStatisticsAccumulator : IDirectionStatisticsAccumulator
    {
        private readonly IAngleAnalysis _angleAnalysis;

        public AngleAnalysisDirectionStatisticsAccumulator()
        {
            _angleAnalysis = new AngleAnalysis();
        }

        public DirectionStatisticsMethod Method => DirectionStatisticsMethod.AngleAnalysis;

        public int Count => _angleAnalysis.Count;

        /// <summary>
        /// principalStress is ignored here. A null or one-component direction makes AngleAnalysis
        /// throw ArgumentException.
        /// </summary>
        public void Accumulate(double[] direction, double principalStress)
        {
            _angleAnalysis.Accumulate(direction);
        }

        public double GetDominantAngleDeg() => _angleAnalysis.GetDominantAngleDeg();

        /// <summary>
        /// Uses a fixed ±10° half-width, which matches the concentration line in the shared summary
        /// text.
        /// </summary>
        public double GetConcentrationPercent() => _angleAnalysis.GetConcentrationPercent(10.0);

        public double GetWeightedAverageAngleDeg() => _angleAnalysis.GetWeightedAverageAngleDeg();

        public double GetAngleRangeMinDeg() => AngleAnalysisStatisticsHelper.GetAngleRangeMinDeg(_angleAnalysis);

        public double GetAngleRangeMaxDeg() => AngleAnalysisStatisticsHelper.GetAngleRangeMaxDeg(_angleAnalysis);

        public string GetSummary() =>
            AngleAnalysisStatisticsHelper.GetSummary(Method, _angleAnalysis);

        /// <summary>
        /// Always null for this method, because it keeps no simplified angle result.
        /// </summary>
        public IPrincipalStressAngle? SimplifiedResult => null;

        public IAngleAnalysis AngleAnalysisResult => _angleAnalysis;
    }
}
