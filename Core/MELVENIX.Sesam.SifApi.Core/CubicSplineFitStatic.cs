using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.Core;

/// <summary>
/// Cubic spline curve fit for stress extraction.
/// </summary>
public static class CubicSplineFitStatic
{
    /// <summary>
    /// Subroutine to compute the cubic spline interpolant.
    /// </summary>
    /// <param name="tau">Vector of x-coordinates of interpolation.</param>
    /// <param name="c">Vector of knots.</param>
    /// <param name="n">Number of points in list.</param>
    /// <remarks>
    /// <para>
    /// Data for the cubic fit consist of the n values c[0][1],... , c[0][n] of the dependent
    /// variable, and the n values tau[1],..., tau[n] of the independent variable. The subroutine interpolates these
    /// values by cubic polynomials in such a way that the resulting function s(x) has two continuous derivatives.
    /// </para>
    /// </remarks>
    public static void CubSpl(List<double> tau, List<double[]> c, int n, int ibcBeg, int ibcEnd)
    {
        // The coefficient table c is 1-based in the Idx calls but 0-based in the direct index
        // loops, so row j in one style is row j+1 in the other.
        int k;
        int l;
        double c_3;
        double c_2 = 0e0;
        bool skipInteriorEquations;
        bool eliminateLastEquation = true;

        // l is the index of the last interval in 1-based terms and bounds the back substitution
        // below.
        l = n - 1;

        // initialize tau and first divided differences (the third sideways dimension).
        for (int j = 1; j < n; j++)
        {
            // Row 2 holds interval widths and row 3 holds first divided differences; equal
            // neighbouring tau values divide by zero.
            c[2][j] = tau[j] - tau[j - 1];
            c[3][j] = (c[0][j] - c[0][j - 1]) / c[2][j];
        }

        //
        // construction of an "almost tri diagonal system"
        if (ibcBeg == 1)
        {
            // ibcBeg 1 fixes the first slope, which the caller must have stored in c[1][0]
            // beforehand.
            c[3][0] = 1e0;
            c[2][0] = 0e0;
            skipInteriorEquations = n == 2;
        }
        else if (ibcBeg > 1)
        {
            // ibcBeg above 1 fixes the second derivative, which is read from c[1][0] as input
            // before being overwritten.
            c[3][0] = 2e0;
            c[2][0] = 1e0;
            c[1][0] = 3e0 * c[3][1] - c[2][1] / 2e0 * c[1][0];
            skipInteriorEquations = n == 2;
        }
        else if (n <= 2)
        {
            // With only two points and a free start, the slope at the start comes from the single
            // divided difference.
            c[3][0] = 1e0;
            c[2][0] = 1e0;
            c[1][0] = 2e0 * c[3][1];
            skipInteriorEquations = true;
        }
        else
        {
            // The free start uses a not-a-knot condition built from the first two intervals; n
            // must be at least 3 here.
            c[3][0] = c[2][2];
            c[2][0] = c[2][1] + c[2][2];
            c[1][0] = ((c[2][1] + 2e0 * c[2][0]) * c[3][1] * c[2][2]
                       + Math.Pow(c[2][1], 2e0) * c[3][2]) / c[2][0];
            skipInteriorEquations = false;
        }

        if (!skipInteriorEquations)
        {
            for (k = 1; k < l; k++)
            {
                // Forward elimination of the subdiagonal; a zero pivot in c[3][k-1] yields
                // infinities.
                c_3 = -c[2][k + 1] / c[3][k - 1];
                c[1][k] = c_3 * c[1][k - 1] + 3e0 * (c[2][k] * c[3][k + 1] + c[2][k + 1] * c[3][k]);
                c[3][k] = c_3 * c[2][k - 1] + 2e0 * (c[2][k] + c[2][k + 1]);
            }
        }

        //
        // end condition of the system
        if (ibcEnd == 1)
        {
            eliminateLastEquation = false;
        }
        else if (ibcEnd > 1)
        {
            // ibcEnd above 1 reads the end second derivative from c[1][n] before the end row is
            // rewritten.
            c[1][Idx(n)] = 3e0 * c[3][Idx(n)] + c[2][Idx(n)] / 2e0 * c[1][Idx(n)];
            c[3][Idx(n)] = 2e0;
            c_2 = -1e0 / c[3][Idx(n - 1)];
        }
        else if (!skipInteriorEquations && (n != 3 || ibcBeg != 0))
        {
            c_2 = c[2][Idx(n - 1)] + c[2][Idx(n)];
            c[1][Idx(n)] = ((c[2][Idx(n)] + 2e0 * c_2) * c[3][Idx(n)] * c[2][Idx(n - 1)]
                            + Math.Pow(c[2][Idx(n)], 2e0)
                            * (c[0][Idx(n - 1)] - c[0][Idx(n - 2)]) / c[2][Idx(n - 1)]) / c_2;

            c[3][Idx(n)] = c[2][Idx(n - 1)];
            c_2 = -c_2 / c[3][Idx(n - 1)];
        }
        else if (!skipInteriorEquations || ibcBeg > 0)
        {
            // This branch covers two points with a fixed start, and three points with a free start
            // and end; the end slope comes from the last divided difference.
            c[1][Idx(n)] = 2e0 * c[3][Idx(n)];
            c[3][Idx(n)] = 1e0;
            c_2 = -1e0 / c[3][Idx(n - 1)];
        }
        else
        {
            // With two points and both ends free, the line's slope is used directly and no
            // elimination is needed.
            c[1][Idx(n)] = c[3][Idx(n)];
            eliminateLastEquation = false;
        }

        if (eliminateLastEquation)
        {
            // Eliminating the last row's subdiagonal finishes the forward sweep and yields the
            // last slope.
            c[3][Idx(n)] = c_2 * c[2][Idx(n - 1)] + c[3][Idx(n)];
            c[1][Idx(n)] = (c_2 * c[1][Idx(n - 1)] + c[1][Idx(n)]) / c[3][Idx(n)];
        }

        //
        // solve tri diagonal system - (back substitution)
        int i = l;

        // The loop body runs at least once, so n must be at least 2 or Idx(i+1) goes out of range.
        do
        {
            c[1][Idx(i)] = (c[1][Idx(i)] - c[2][Idx(i)] * c[1][Idx(i + 1)]) / c[3][Idx(i)];
            i = i - 1;
        }
        while (i > 0);
        //
        // fill in the cubic's coefficients into four sideways "columns"
        for (int s = 2; s <= n; s++)
        {
            // After this loop, rows 2 and 3 hold second and third derivatives at each left knot,
            // as read by the evaluators.
            double c1 = c[2][Idx(s)];
            double c2 = (c[0][Idx(s)] - c[0][Idx(s - 1)]) / c1;
            double c3 = c[1][Idx(s - 1)] + c[1][Idx(s)] -
                        2e0 * c2;

            c[2][Idx(s - 1)] = 2e0 * (c2 - c[1][Idx(s - 1)] - c3) / c1;
            c[3][Idx(s - 1)] = c3 / c1 * (6e0 / c1);
        }
    }

    /// <summary>
    /// Compute (or evaluate) the spline value from the piecewise polynomial representation
    /// with coefficients given per segment starting at tau[j].
    /// </summary>
    public static double PpValu(List<double> tau, List<double[]> coefficients,
        int l, int k, double x, int j)
    {
        double sum = 0e0;
        // k - j is the number of derivative terms summed; zero or less returns 0, so j = k asks
        // for nothing.
        double helpValue = Convert.ToDouble(k - j);
        if (helpValue <= 0e0)
        {
            return sum;
        }

        // find subinterval by bisection
        Interv(tau, l + 1, x, out int i, out int _);
        // local coordinate
        double h1 = x - tau[Idx(i)];

        int i1 = k;
        do
        {
            // This is nested Taylor evaluation in which dividing by the shrinking term count
            // builds the factorials.
            sum = (sum / helpValue) * h1 + coefficients[Idx(i1)][Idx(i)];
            i1 = i1 - 1;
            helpValue = helpValue - 1e0;
        }
        while (helpValue > 0e0);

        return sum;
    }

    /// <summary>
    /// Compute the largest <param name="left"/> value in [0, 1, ..., <param name="lTau"/>] such that tau[left] '&lt;=' <param name="x"/>.
    /// <para>
    /// If <param name="x"/> '&lt;=' tau[0], then <param name="left"/> is 1. If <param name="x"/> > tau[lTau] then <param name="left"/> = <param name="lTau"/>.
    /// </para>
    /// </summary>
    public static void Interv(List<double> tau, int lTau, double x, out int left, out int flag)
    {
        // a and b are 1-based knot indices for a bracketing interval [tau[a], tau[b]].
        int a = 1;
        int b = a + 1;

        // global test to see if input value (ahelp) lies within extreme points.
        if (b >= lTau)
        {
            if (x >= tau[Idx(lTau)])
            {
                LocateRightEnd(tau, lTau, x, out left, out flag);
                return;
            }

            if (lTau <= 1)
            {
                // input value x is outside lowest bound -- so return predefined output arguments as a flag
                flag = -1;
                left = 1;
                return;
            }

            a = lTau - 1;
            b = lTau;
        }

        if (!(x >= tau[Idx(b)]))
        {
            if (x >= tau[Idx(a)])
            {
                flag = 0;
                left = a;
                return;
            }

            // The search steps left with doubling widths until a knot at or below x is found, then
            // bisects.
            int counter = 1;
            while (true)
            {
                b = a;
                a = b - counter;
                if (a <= 1)
                {
                    // while loop -- break point
                    break;
                }
                if (x >= tau[Idx(a)])
                {
                    flag = 0;
                    left = BisectInterval(tau, x, a, b);
                    return;
                }
                counter = 2 * counter;
            }

            // try a = 1 as left interval
            a = 1;
            if (!(x < tau[Idx(1)]))
            {
                flag = 0;
                left = BisectInterval(tau, x, a, b);
                return;
            }

            // input value x is outside lowest bound -- so return predefined output arguments as a flag
            flag = -1;
            left = 1;
            return;
        }

        // The search steps right with doubling widths until a knot above x is found, then bisects.
        int increment = 1;
        while (true)
        {
            a = b;
            b = a + increment;
            if (b >= lTau)
            {
                // while loop -- break point
                break;
            }
            if (x < tau[Idx(b)])
            {
                flag = 0;
                left = BisectInterval(tau, x, a, b);
                return;
            }
            increment = 2 * increment;
        }

        // try b = lTau as right interval [a, b]
        if (x >= tau[Idx(lTau)])
        {
            LocateRightEnd(tau, lTau, x, out left, out flag);
            return;
        }

        b = lTau;

        flag = 0;
        left = BisectInterval(tau, x, a, b);
    }

    /// <summary>
    /// Binary search for the [tau[a], tau[b]] interval where x is in.
    /// </summary>
    private static int BisectInterval(List<double> tau, double x, int a, int b)
    {
        while (true)
        {
            // The invariant tau[a] <= x < tau[b] holds throughout; the loop stops when a and b are
            // adjacent.
            int a_new = (a + b) / 2;
            if (a_new == a)
            {
                return a;
            }
            if (!(x < tau[Idx(a_new)]))
            {
                a = a_new;
            }
            else
            {
                b = a_new;
            }
        }
    }

    /// <summary>
    /// Handles an input value at or beyond the last point of the interval.
    /// </summary>
    private static void LocateRightEnd(List<double> tau, int lTau, double x, out int left, out int flag)
    {
        flag = 1;
        // This is equality written as two comparisons, so flag 0 means x sits exactly on the last
        // knot.
        if (x <= tau[Idx(lTau)] && x >= tau[Idx(lTau)])
        {
            flag = 0;
        }
        left = lTau;

        // this while-loop runs backwards from [lTau ... 1], but left == 1 is a good fail-safe break comparison in this loop as well
        do
        {
            if (left == 1)
            {
                return;
            }
            left = left - 1;
        }
        while (!(tau[Idx(left)] < tau[Idx(lTau)]));
    }

    /// <summary>
    /// Convenient, compact and self-documenting access to List elements starting from 1 instead of starting from 0 -- get the real C# index (0-based) .
    /// </summary>
    private static int Idx(int i)
    {
        return i - 1;
    }
}
