/*
 * Approximates the definite integral of f from a to b by Romberg's method. Each level halves the
 * step and reuses the previous trapezoid sum, so only the new midpoints are evaluated. Each row is
 * then extrapolated, and the diagonal entry is the estimate.
 */
namespace Allegro.Mathlib;

using System;
using Allegro.MathInterface;

/// <summary>
/// Romberg integration: trapezoid sums with halved steps, extrapolated until two estimates agree
/// within Tolerance (relative).
/// </summary>
public class IterativeFunctionIntegrator : IIterativeFunctionIntegrator
{
    private const int MaxLevels = 20;

    public double Tolerance { get; set; } = 1e-10;

    public double Integrate( Func<double, double> f, double a, double b )
    {
        var r = new double[MaxLevels, MaxLevels];
        double h = b - a;
        r[0, 0] = 0.5 * h * ( f( a ) + f( b ) );
        for( int i = 1; i < MaxLevels; i++ )
        {
            h /= 2;
            double sum = 0;
            // Only odd k are new points: at i = 2 the step is (b - a)/4, and k = 1 and 3 add f(a +
            // h) and f(a + 3h).
            for( int k = 1; k < ( 1 << i ); k += 2 )
                sum += f( a + k * h );
            r[i, 0] = 0.5 * r[i - 1, 0] + h * sum;
            double factor = 1;
            for( int j = 1; j <= i; j++ )
            {
                factor *= 4;
                r[i, j] = r[i, j - 1] + ( r[i, j - 1] - r[i - 1, j - 1] ) / ( factor - 1 );
            }
            // Stops no earlier than level 4, comparing successive diagonal entries; the test is
            // absolute while |r| is below 1 and relative above it.
            if( i > 3 && Math.Abs( r[i, i] - r[i - 1, i - 1] ) <= Tolerance * Math.Max( 1, Math.Abs( r[i, i] ) ) )
                return r[i, i];
        }
        return r[MaxLevels - 1, MaxLevels - 1];
    }
}
