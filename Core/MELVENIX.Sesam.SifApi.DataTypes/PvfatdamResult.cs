/*
 * Holds the damage rate and cycle count of one result point. It renders them as a report block and
 * compares them with another result. Comparing appends text for the result point number, the
 * damage and, unless ignoreCycles is set, the cycles. It also raises running maxima of the damage
 * differences, which are kept in static PvfatdamLogger fields shared by every result compared.
 */
using System.Diagnostics;
using System.Globalization;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [Serializable]
    [DebuggerDisplay("ResultPointNumber = {ResultPointNumber}   Damage = {Damage}   Cycles = {Cycles}")]
    public class PvfatdamResult(int resultPointNumber, double damage, double cycles) : IFatigueDamageResult
    {
        public int ResultPointNumber { get; } = resultPointNumber;

        /// <summary>
        /// Damage is the only settable value; the report treats it as a rate per second.
        /// </summary>
        public double Damage { get; set; } = damage;

        public double Cycles { get; } = cycles;

        public string ToDataString(CultureInfo cultureInfo, double timeSeriesLength)
        {
            string data = string.Empty
                          + "         Result point number: " + string.Format(cultureInfo, "{0}", ResultPointNumber).PadLeft(16) + Environment.NewLine
                          + "         Damage per sec:      " + string.Format(cultureInfo, "{0:0.00000000E+00}", Damage).PadLeft(16) + Environment.NewLine
                          + "         Number of cycles:    " + string.Format(cultureInfo, "{0:0.00000000E+00}", Cycles).PadLeft(16) + Environment.NewLine
                          + "         Total damage:        " + string.Format(cultureInfo, "{0:0.00000000E+00}", Damage * timeSeriesLength).PadLeft(16) + Environment.NewLine;

            return data;
        }

        public string Compare(IFatigueDamageResult other, bool ignoreCycles, out (bool equal, double relativeDifference) equal)
        {
            string stringBuilder = string.Empty;
            stringBuilder += PvfatdamHelper.GetDifference(ResultPointNumber, other.ResultPointNumber, "ResultPointNumber", out equal);
            // There are three cases. If both damages pass IsItZero, they get a plain difference
            // and only the absolute maxima are raised. If only this one does, the arguments are
            // swapped so that the other, non-zero value comes first, because UpdateDifferences
            // divides by its first argument. Otherwise this damage comes first.
            if (PvfatdamHelper.IsItZero(Damage) && PvfatdamHelper.IsItZero(other.Damage))
            {
                stringBuilder += PvfatdamHelper.GetDifference(Damage, other.Damage, "Damage", out var difference);
                equal = PvfatdamHelper.GetUpdated(equal, difference);
                lock (this)
                {
                    UpdateDifferences(Damage, other.Damage, false);
                }
            }
            else if (PvfatdamHelper.IsItZero(Damage))
            {
                stringBuilder += PvfatdamHelper.GetRelativeDifference(other.Damage, Damage, "Damage", out var difference);
                equal = PvfatdamHelper.GetUpdated(equal, difference);
                lock (this)
                {
                    UpdateDifferences(other.Damage, Damage);
                }
            }
            else
            {
                stringBuilder += PvfatdamHelper.GetRelativeDifference(Damage, other.Damage, "Damage", out var difference);
                equal = PvfatdamHelper.GetUpdated(equal, difference);
                lock (this)
                {
                    UpdateDifferences(Damage, other.Damage);
                }
            }
            // When cycles are ignored, a note is appended and the cycles have no effect on the
            // equal tuple.
            if (ignoreCycles)
            {
                stringBuilder += "Number of cycles not compared.";
            }
            else
            {
                stringBuilder += PvfatdamHelper.GetDifference(Cycles, other.Cycles, "Cycles", out var difference);
                equal = PvfatdamHelper.GetUpdated(equal, difference);
            }
            return stringBuilder;
        }

        /// <summary>
        /// Raises both the per-file and the per-Pvfatdam maxima. The absolute difference is |a-b|
        /// and the relative one is |a-b|/|a|, with a as the reference. For example, a=4E-06 and
        /// b=3E-06 give 1E-06 and 0.25.
        /// </summary>
        private static void UpdateDifferences(double a, double b, bool both = true)
        {
            var absoluteDifference = Math.Abs(a - b);
            PvfatdamLogger.MaxFileAbsoluteDifference = Math.Max(PvfatdamLogger.MaxFileAbsoluteDifference, absoluteDifference);
            PvfatdamLogger.MaxPvfatdamAbsoluteDifference = Math.Max(PvfatdamLogger.MaxPvfatdamAbsoluteDifference, absoluteDifference);
            // The both-zero case passes false. For two zero values the relative difference would
            // be 0/0, which is NaN, and Math.Max with NaN returns NaN, which would spoil the
            // maxima.
            if (!both)
            {
                return;
            }
            var relativeDifference = Math.Abs((a - b) / a);
            PvfatdamLogger.MaxFileRelativeDifference = Math.Max(PvfatdamLogger.MaxFileRelativeDifference, relativeDifference);
            PvfatdamLogger.MaxPvfatdamRelativeDifference = Math.Max(PvfatdamLogger.MaxPvfatdamRelativeDifference, relativeDifference);
        }
    }
}
