namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Public dispatcher contract for direction statistics accumulation.
    /// </summary>
    /// <remarks>
    /// Before moving to reflect the structure of the literal HSM implementation, this interface was extended with three settings:
    /// The concentration half-width uses ±10° of the dominant angle (Python's convention). The method label is threaded through
    /// so consumers don't need to know which accumulator was created.
    /// </remarks>
    public interface IDirectionStatisticsAccumulator
    {
        /// <summary>
        /// Method reports which accumulator was created, so consumers need not inspect the concrete
        /// type.
        /// </summary>
        DirectionStatisticsMethod Method { get; }

        int Count { get; }
        /// <summary>
        /// The principal stress travels with each direction so that weighted statistics can use it.
        /// </summary>
        void Accumulate(double[] direction, double principalStress);

        double GetDominantAngleDeg();
        /// <summary>
        /// This overload takes no argument, so the half-width is fixed at ±10° of the dominant
        /// angle.
        /// </summary>
        double GetConcentrationPercent();
        double GetWeightedAverageAngleDeg();
        double GetAngleRangeMinDeg();
        double GetAngleRangeMaxDeg();

        string GetSummary();

        /// <summary>
        /// Only one of SimplifiedResult and AngleAnalysisResult is expected to apply, depending on
        /// Method.
        /// </summary>
        IPrincipalStressAngle SimplifiedResult { get; }

        IAngleAnalysis AngleAnalysisResult { get; }
    }
}
