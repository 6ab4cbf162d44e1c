/*
 * Turns the stored angles and statistics of an IAngleAnalysis into range bounds and a multi-line
 * text summary used by both angle-analysis accumulators. Each value is recomputed from the
 * analysis on every call, so the text reflects everything accumulated up to that moment.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// Static helper providing statistical summaries and calculations derived from IAngleAnalysis instances.
    /// Avoids code duplication in method-derived strategies while keeping the IDirectionStatisticsAccumulator interface clean.
    /// </summary>
    internal static class AngleAnalysisStatisticsHelper
    {
        /// <summary>
        /// Uses the stored angles as recorded, after any half-plane swap, within (-180, 180]. There
        /// is no wrap-around: angles of 179 and -179 give a minimum of -179 and a maximum of 179.
        /// </summary>
        public static double GetAngleRangeMinDeg(IAngleAnalysis angleAnalysis)
        {
            IReadOnlyList<double> angles = angleAnalysis.GetAllAnglesDeg();
            return angles.Count > 0 ? angles.Min() : double.NaN;
        }

        public static double GetAngleRangeMaxDeg(IAngleAnalysis angleAnalysis)
        {
            IReadOnlyList<double> angles = angleAnalysis.GetAllAnglesDeg();
            return angles.Count > 0 ? angles.Max() : double.NaN;
        }

        public static string GetSummary(DirectionStatisticsMethod method, IAngleAnalysis angleAnalysis)
        {
            // Invariant culture keeps the decimal separator a period on any host locale.
            var culture = CultureInfo.InvariantCulture;
            string rayleighText = FormatRayleigh(angleAnalysis, culture);
            // With nothing accumulated, the angle, length and deviation lines print NaN,
            // concentration prints 0.0, and the Rayleigh values print NaN. The Rayleigh text is
            // appended last without a trailing newline.
            return $"DirectionStatisticsMethod: {method}{Environment.NewLine}" +
                   $"Count: {angleAnalysis.Count}{Environment.NewLine}" +
                   $"Dominant angle: {angleAnalysis.GetDominantAngleDeg().ToString("F1", culture)} deg{Environment.NewLine}" +
                   $"Weighted average angle: {angleAnalysis.GetWeightedAverageAngleDeg().ToString("F1", culture)} deg{Environment.NewLine}" +
                   $"Concentration (+/-10 deg): {angleAnalysis.GetConcentrationPercent(10.0).ToString("F1", culture)}%{Environment.NewLine}" +
                   $"Circular mean angle: {angleAnalysis.GetCircularMeanAngleDeg().ToString("F1", culture)} deg{Environment.NewLine}" +
                   $"Mean resultant length: {angleAnalysis.GetMeanResultantLength().ToString("F4", culture)}{Environment.NewLine}" +
                   $"Circular std dev: {angleAnalysis.GetCircularStdDevDeg().ToString("F1", culture)} deg{Environment.NewLine}" +
                   rayleighText;
        }

        private static string FormatRayleigh(IAngleAnalysis angleAnalysis, CultureInfo culture)
        {
            (double testStatistic, double pValue) = angleAnalysis.GetRayleighTestStatistic();
            // Z is fixed-point with four decimals. The p-value is scientific with two, since
            // exp(-Z) can be very small.
            return "Rayleigh Z: " + testStatistic.ToString("F4", culture) + ", p-value: " + pValue.ToString("E2", culture);
        }
    }
}
