/*
 * Orders doubles by absolute value, treating two magnitudes that differ by no more than the
 * tolerance as equal.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.Core;

public class DoubleComparer : IComparer<double>
{
    private readonly double _tolerance;

    public DoubleComparer(double tolerance)
    {
        _tolerance = tolerance;
    }

    public int Compare(double x, double y)
    {
        // Signs are dropped, so with tolerance 0.1, Compare(-1.05, 1.0) returns 0 and Compare(2,
        // -1) returns 1.
        double xInt = System.Math.Abs(x);
        double yInt = System.Math.Abs(y);

        if (xInt > yInt + _tolerance)
        {
            return 1;
        }

        if (xInt < yInt - _tolerance)
        {
            return -1;
        }

        return 0;
    }
}
