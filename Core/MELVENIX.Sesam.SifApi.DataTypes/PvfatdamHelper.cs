/*
 * Provides static settings and helpers for comparing two fatigue damage records field by field.
 * Each GetDifference overload returns an empty string when the values agree, or otherwise a text
 * block naming the entry with both values. It also reports, through an out tuple, whether the
 * values matched and a measure of their difference. GetUpdated folds one such tuple into another,
 * so a caller can accumulate overall equality and the largest difference seen.
 */
using System;
using System.Globalization;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    public static class PvfatdamLogger
    {
        public static double MaxFileAbsoluteDifference { get; set; }
        public static double MaxFileRelativeDifference { get; set; }
        public static double MaxPvfatdamAbsoluteDifference { get; set; }
        public static double MaxPvfatdamRelativeDifference { get; set; }
        public static bool IgnoreNumberOfCycles { get; set; }
    }

    public static class PvfatdamHelper
    {
        public static (bool IsEqual, double Comparison) GetUpdated(this (bool IsEqual, double MaxDiff) A,
                                                         (bool IsEqual, double MaxDiff) B)
        {
            // The result is equal only if both inputs are equal, and it keeps the larger
            // difference. For example, (true, 0.1) combined with (false, 0.3) gives (false, 0.3).
            return (A.IsEqual && B.IsEqual, Math.Max(A.MaxDiff, B.MaxDiff));
        }

        public static String GetDifference(int a, int b, string entry, out (bool IsEqual, double Comparison) equal)
        {
            equal.IsEqual = true;
            equal.Comparison = 0.0;
            if (a != b)
            {
                equal.IsEqual = false;
                // The difference is measured relative to a. For example, a=4 and b=5 give 0.25.
                // When a is 0 the double division yields positive infinity.
                equal.Comparison = (double)Math.Abs(a - b) / Math.Abs(a);
                return entry + 
                       " differ" + Environment.NewLine +
                       "   This:  " + a.ToString(CultureInfo.InvariantCulture) + Environment.NewLine +
                       "   Other: " + b.ToString(CultureInfo.InvariantCulture) + Environment.NewLine;
            }
            return String.Empty;
        }
        public static String GetDifference(double a, double b, string entry, out (bool IsEqual, double Comparison) equal)
        {
            equal.IsEqual = true;
            equal.Comparison = 0.0;
            // If either value has a magnitude at or below DamageLimit, the pair counts as equal,
            // so differences among small damages are never reported.
            if (Math.Abs(a) > DataTypeSettings.DamageLimit && Math.Abs(b) > DataTypeSettings.DamageLimit)
            {
                var absDiff = Math.Abs(a - b);
                // Only an absolute difference above AbsoluteTolerance makes the values unequal,
                // and that difference becomes the reported comparison.
                if (absDiff > DataTypeSettings.AbsoluteTolerance)
                {
                    equal.IsEqual = false;
                    equal.Comparison = absDiff;
                    return entry + 
                           " differ" + Environment.NewLine +
                           "   This:                " + a.ToString(CultureInfo.InvariantCulture) + Environment.NewLine +
                           "   Other:               " + b.ToString(CultureInfo.InvariantCulture) + Environment.NewLine +
                           "   Absolute difference: " + absDiff.ToString(CultureInfo.InvariantCulture) + Environment.NewLine;
                }
            }
            return String.Empty;
        }
        public static String GetRelativeDifference(double a, double b, string entry, out (bool IsEqual, double Comparison) equal)
        {
            equal.IsEqual = true;
            equal.Comparison = 0.0;
            if (Math.Abs(a) > DataTypeSettings.DamageLimit && Math.Abs(b) > DataTypeSettings.DamageLimit)
            {
                // The difference is measured relative to a, so swapping the arguments changes it.
                // For example, a=2 and b=1 give 0.5, while a=1 and b=2 give 1.0.
                var relDiff = Math.Abs((a - b) / a);
                if (relDiff > DataTypeSettings.RelativeTolerance)
                {
                    equal.IsEqual = false;
                    equal.Comparison = relDiff;
                    return entry + 
                           " differ" + Environment.NewLine +
                           "   This:                " + a.ToString(CultureInfo.InvariantCulture) + Environment.NewLine +
                           "   Other:               " + b.ToString(CultureInfo.InvariantCulture) + Environment.NewLine +
                           "   Relative difference: " + relDiff.ToString(CultureInfo.InvariantCulture) + Environment.NewLine +
                           "   Absolute difference: " + (Math.Abs(a - b)).ToString(CultureInfo.InvariantCulture) + Environment.NewLine;
                }
            }
            return String.Empty;
        }

        public static Boolean IsItZero(double a)
        {
            // Because this negates a greater-than test, a magnitude exactly equal to
            // UnderFlowLimit counts as zero. NaN also counts as zero, since any comparison with it
            // is false.
            return !(Math.Abs(a) > DataTypeSettings.UnderFlowLimit);
        }
    }
}
