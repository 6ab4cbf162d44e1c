/*
 * Holds one critical plane candidate: an angle Theta and the damage results of its result points.
 * Candidates order by Theta alone. The text report writes an angle header, then the report of each
 * result in list order. Comparing two planes compares Theta first, then the results pairwise by
 * index, and folds each outcome into the same equal tuple through PvfatdamHelper.GetUpdated.
 */
using System.Diagnostics;
using System.Globalization;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [Serializable]
    [DebuggerDisplay("Theta = {Theta}")]
    public class PvfatdamCriticalPlaneCandidate(double theta, List<IFatigueDamageResult> results) : IFatigueCriticalPlane, IComparable<IFatigueCriticalPlane>
    {
        public double Theta { get; } = theta;

        public List<IFatigueDamageResult> Results { get; } = results;

        /// <summary>
        /// Ordering uses only Theta, so sorting a list of these arranges it by ascending angle. For
        /// example, 12.5 against 3.0 gives 1. Equal angles give 0, and so does a NaN Theta, because
        /// both tests are false.
        /// </summary>
        public int CompareTo(IFatigueCriticalPlane other)
        {
            if (Theta > other.Theta)
            {
                return 1;
            }
            if (Theta < other.Theta)
            {
                return -1;
            }
            return 0;
        }

        public string ToDataString(CultureInfo cultureInfo, double timeSeriesLength)
        {
            string result = string.Empty;
            // The angle is written in scientific notation with eight decimals and padded to 16
            // characters, so it lines up with the result columns; cultureInfo decides the decimal
            // separator.
            result += "      Angle: " + string.Format(cultureInfo, "{0:0.00000000E+00}", Theta).PadLeft(16) + Environment.NewLine;
            result += "      For each result point" + Environment.NewLine;
            foreach (var damageResult in Results)
            {
                result += damageResult.ToDataString(cultureInfo, timeSeriesLength);
            }
            return result;
        }

        public string Compare(IFatigueCriticalPlane other, bool ignoreCycles, out (bool equal, double relativeDifference) equal)
        {
            string stringBuilder = string.Empty;
            // The Theta check seeds the equal tuple, which each result comparison below can only
            // update.
            stringBuilder += PvfatdamHelper.GetDifference(Theta, other.Theta, "Theta", out equal);
            // When the counts differ, only the two counts are reported, no result is compared, and
            // the planes are reported as not equal.
            if (Results.Count == other.Results.Count)
            {
                // Results are paired by position, so both lists must hold their result points in
                // the same order for the pairs to match.
                for (int i = 0; i < Results.Count; i++)
                {
                    stringBuilder += Results[i].Compare(other.Results[i], ignoreCycles, out var difference);
                    equal = PvfatdamHelper.GetUpdated(equal, difference);
                }
            }
            else
            {
                stringBuilder += "Different results count: " + Environment.NewLine;
                stringBuilder += "   This Results container count  = " + Results.Count.ToString(CultureInfo.InvariantCulture) + Environment.NewLine;
                stringBuilder += "   Other Results container count = " + other.Results.Count.ToString(CultureInfo.InvariantCulture) + Environment.NewLine;
                // This forces the outcome to unequal but keeps the relative difference from the
                // Theta check.
                equal = (false, equal.relativeDifference);
            }
            return stringBuilder;
        }
    }
}
