/*
 * Counts how many accumulated principal stress angles lie farther than a tolerance from a
 * reference angle, and packages that count with a percentage. Compute walks AllAnglesAndDirections
 * once and compares element 0 of each entry with the reference Angle. It then hands the totals to
 * PrincipalStressMonitorResult, which keeps the raw values and rounds them only when they are
 * read.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;
using System;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Counts the accumulated principal stress angles that deviate from the average angle
/// by more than a tolerance.
/// </summary>
public static class PrincipalStressMonitorComputer
{
    public static IPrincipalStressMonitorResult Compute(IPrincipalStressAngle principalStressAngle,
                                                        double degreeTolerance = 10.0,
                                                        bool oneDecimalPlace = true)
    {
        double numAngle = principalStressAngle.AngleDegrees;

        // The tolerance is converted from degrees to radians before comparing; the default of 10
        // gives about 0.1745.
        double radDeltaMax = degreeTolerance / 180.0 * Math.PI;
        int Noutliers = 0;

        foreach (double[] angleDirection in principalStressAngle.AllAnglesAndDirections)
        {
            double numDelta = angleDirection[0];
            // The test is strict, so an entry exactly at the tolerance is not an outlier. Only
            // element 0 of each entry is compared.
            if (Math.Abs(numDelta - principalStressAngle.Angle) > radDeltaMax)
            {
                Noutliers = Noutliers + 1;
            }
        }
        // For example, 3 outliers among 40 accumulated angles give 7.5. The divisor is
        // NumberOfAnglesAccumulated, not the number of entries walked. When it is zero, the double
        // division yields NaN for 0 outliers and infinity otherwise.
        double percentageOutliers = Convert.ToDouble(Noutliers) / Convert.ToDouble(principalStressAngle.NumberOfAnglesAccumulated) * 100.0;

        // AngleDegrees, not Angle, is passed on as the average angle.
        return new PrincipalStressMonitorResult(principalStressAngle.NumberOfAnglesAccumulated,
                                                numAngle,
                                                Noutliers,
                                                percentageOutliers,
                                                oneDecimalPlace);
    }
}

/// <summary>
/// PrincipalStressMonitorResult
/// </summary>
public class PrincipalStressMonitorResult : IPrincipalStressMonitorResult
{
    public PrincipalStressMonitorResult(int numberOfAnglesAccumulated,
                                        double averageAngle,
                                        int numberOfOutliers, double percentageOutliers,
                                        bool oneDecimalPlace = true)
    {
        _averageAngle = averageAngle;
        _percentageOutliers = percentageOutliers;
        _oneDecimalPlace = oneDecimalPlace;

        this.NumberOfAnglesAccumulated = numberOfAnglesAccumulated;
        // The two counts are stored exactly as given; only the two double values depend on
        // oneDecimalPlace.
        this.NumberOfOutliers = numberOfOutliers;
    }

    /// <summary>
    /// NumberOfAnglesAccumulated
    /// </summary>
    public int NumberOfAnglesAccumulated { get; }

    private readonly double _averageAngle;
    private readonly double _percentageOutliers;
    private readonly bool _oneDecimalPlace;

    /// <summary>
    /// AverageAngle
    /// </summary>
    public double AverageAngle
    {
        get
        {
            if (_oneDecimalPlace == false)
            {
                return _averageAngle;
            }

            // Rounding happens on every read and the stored value never changes. Math.Round rounds
            // a midpoint to even by default, so 7.25 reads as 7.2. PercentageOutliers follows the
            // same rule.
            return Math.Round(_averageAngle, 1);
        }
    }

    /// <summary>
    /// NumberOfOutliers
    /// </summary>
    public int NumberOfOutliers { get; }

    /// <summary>
    /// PercentageOutliers
    /// </summary>
    public double PercentageOutliers
    {
        get
        {
            if (_oneDecimalPlace == false)
            {
                return _percentageOutliers;
            }

            return Math.Round(_percentageOutliers, 1);
        }
    }
}
