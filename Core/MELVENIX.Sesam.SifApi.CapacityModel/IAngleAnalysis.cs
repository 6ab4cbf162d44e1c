/*
 * Joins the accumulator, circular-statistics and proportionality contracts into the one type that
 * angle assessments store per result point.
 */
namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    public interface IAngleAnalysis : IAngleAccumulator, ICircularStatistics, IProportionalityAssessment
    {
        /// <summary>
        /// Count, Accumulate and the other repeated members have the same signatures as on the
        /// inherited interfaces, so one implicit implementation satisfies them all.
        /// </summary>
        int Count { get; }

        void Accumulate(double[] direction);

        double GetDominantAngleDeg();

        double GetWeightedAverageAngleDeg();

        /// <summary>
        /// The half-width defaults to 10 degrees, the same as the ICircularStatistics declaration.
        /// </summary>
        double GetConcentrationPercent(double halfWidthDeg = 10.0);

        System.Collections.Generic.IReadOnlyList<double> GetAllAnglesDeg();

        /// <summary>
        /// The default tolerance equals the one on IAngleAccumulator, so omitting it gives the same
        /// value through either interface.
        /// </summary>
        int AccumulateFromHotSpotResults(System.Collections.Generic.IReadOnlyList<HotSpotFinalResult> timeStepResults, double zeroStressTolerance = 1E-10);

        void Clear();

        double GetCircularMeanAngleDeg();

        double GetMeanResultantLength();

        double GetCircularStdDevDeg();

        (double TestStatistic, double PValue) GetRayleighTestStatistic();

        double GetSecondTrigonometricMoment();

        double GetBimodalityIndex();

        (double LowerBoundDeg, double UpperBoundDeg) GetCircularMeanConfidenceIntervalDeg(double confidenceLevel = 0.95);

        (double MaxExcursionDeg, bool StaysWithinBand) GetMaxAngularExcursion(double halfBandDeg = 10.0);

        (double PIScore, ProportionalityRiskLevel RiskLevel, string? InconclusiveReason) ComputeProportionalityIndex(System.Collections.Generic.IReadOnlyList<double> boundariesDeg);
    }
}
