namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Summary direction statistics used by design-unit accumulation and SIFNEWEN summaries.
    /// </summary>
    public interface ICircularStatistics
    {
        /// <summary>
        /// All angles are in degrees. An empty sample set has no defined direction, so callers
        /// should check Count before reading them.
        /// </summary>
        double GetDominantAngleDeg();
        double GetWeightedAverageAngleDeg();
        double GetConcentrationPercent(double halfWidthDeg = 10.0);
        double GetCircularMeanAngleDeg();
        /// <summary>
        /// The mean resultant length is a value between 0 and 1, not an angle.
        /// </summary>
        double GetMeanResultantLength();
        double GetCircularStdDevDeg();
        (double MaxExcursionDeg, bool StaysWithinBand) GetMaxAngularExcursion(double halfBandDeg = 10.0);
    }
}
