/*
 * Feeds directions into a default AngleAnalysis after orienting each one by the sign of its paired
 * principal stress, so a direction paired with a negative stress is counted as its opposite.
 * Statistics and the summary come from the same shared helper as the non-flipping accumulator.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// Accumulates direction vectors using an IAngleAnalysis instance, flipping sign
    /// when principalStress &lt; 0.
    /// </summary>
    internal sealed class AngleAnalysisFlipDirectionStatisticsAccumulator : IDirectionStatisticsAccumulator
    {
        private readonly IAngleAnalysis _angleAnalysis;

        public AngleAnalysisFlipDirectionStatisticsAccumulator()
        {
            _angleAnalysis = new AngleAnalysis();
        }

        public DirectionStatisticsMethod Method => DirectionStatisticsMethod.AngleAnalysisFlipDirection;

        public int Count => _angleAnalysis.Count;

        public void Accumulate(double[] direction, double principalStress)
        {
            // Zero stress counts as non-negative, so the direction passes through unchanged.
            // Example: (0.6, 0.8) with stress -5 becomes (-0.6, -0.8), moving the atan2 angle from
            // 53.1° to -126.9°. AngleAnalysis may still swap it back to the half-plane nearer its
            // running mean.
            if (principalStress < 0)
            {
                // A new array keeps the caller's direction untouched. Every component is negated,
                // including any third one, although AngleAnalysis reads only the first two.
                double[] flippedDirection = new double[direction.Length];
                for (int i = 0; i < direction.Length; i++)
                {
                    flippedDirection[i] = -direction[i];
                }

                _angleAnalysis.Accumulate(flippedDirection);
            }
            else
            {
                _angleAnalysis.Accumulate(direction);
            }
        }

        public double GetDominantAngleDeg() => _angleAnalysis.GetDominantAngleDeg();

        public double GetConcentrationPercent() => _angleAnalysis.GetConcentrationPercent(10.0);

        public double GetWeightedAverageAngleDeg() => _angleAnalysis.GetWeightedAverageAngleDeg();

        public double GetAngleRangeMinDeg() => AngleAnalysisStatisticsHelper.GetAngleRangeMinDeg(_angleAnalysis);

        public double GetAngleRangeMaxDeg() => AngleAnalysisStatisticsHelper.GetAngleRangeMaxDeg(_angleAnalysis);

        public string GetSummary() =>
            AngleAnalysisStatisticsHelper.GetSummary(Method, _angleAnalysis);

        public IPrincipalStressAngle? SimplifiedResult => null;

        public IAngleAnalysis AngleAnalysisResult => _angleAnalysis;
    }
}
