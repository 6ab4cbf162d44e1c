/*
 * Finds a minimum of a function of one variable on an interval. Minimum narrows a bracket by
 * golden-section steps, each reusing one inner point so that only one new evaluation is needed,
 * then compares the result with both ends. GlobalMinimum samples 201 evenly spaced points, keeps
 * the lowest, and hands the bracket of its neighbours to Minimum.
 */
namespace GALDALOR.Commons.Mathematics;

using System;

/// <summary>
/// Minimum of a function of one variable on an interval: golden-section search for a local
/// minimum, and a sampled sweep refined by it for the global one.
/// </summary>
public class FunctionOptimization
{
    private const int GlobalSamples = 200;

    private readonly Func<double, double> _f;

    public FunctionOptimization( Func<double, double> f )
    {
        _f = f;
    }

    public double Tolerance { get; set; } = 1e-10;

    public Point Minimum( double x0, double x1 )
    {
        // r is about 0.618, so the inner points sit at 0.382 and 0.618 of [a, b]: on [0, 10], c =
        // 3.82 and d = 6.18.
        double r = ( Math.Sqrt( 5 ) - 1 ) / 2;
        double a = Math.Min( x0, x1 ), b = Math.Max( x0, x1 );
        double c = b - r * ( b - a ), d = a + r * ( b - a );
        double fc = _f( c ), fd = _f( d );
        // The width is measured against 1 + |a| + |b|, which makes the test absolute near zero and
        // relative for large bounds.
        while( b - a > Tolerance * ( 1 + Math.Abs( a ) + Math.Abs( b ) ) )
        {
            if( fc < fd )
            {
                b = d; d = c; fd = fc;
                c = b - r * ( b - a ); fc = _f( c );
            }
            else
            {
                a = c; c = d; fc = fd;
                d = a + r * ( b - a ); fd = _f( d );
            }
        }
        double x = 0.5 * ( a + b );
        // The ends of the interval count too.
        double fx = _f( x ), fLow = _f( Math.Min( x0, x1 ) ), fHigh = _f( Math.Max( x0, x1 ) );
        // An end wins only when it is strictly below the interior point; the lower end wins a tie
        // between the ends.
        if( fLow < fx && fLow <= fHigh )
            return new Point( Math.Min( x0, x1 ), fLow );
        if( fHigh < fx )
            return new Point( Math.Max( x0, x1 ), fHigh );
        return new Point( x, fx );
    }

    public Point GlobalMinimum( double x0, double x1 )
    {
        double a = Math.Min( x0, x1 ), h = ( Math.Max( x0, x1 ) - a ) / GlobalSamples;
        int best = 0;
        double fBest = double.MaxValue;
        for( int i = 0; i <= GlobalSamples; i++ )
        {
            double fi = _f( a + i * h );
            if( fi < fBest )
            {
                fBest = fi;
                best = i;
            }
        }
        // At an edge sample the bracket is a single step wide: best = 0 gives [a, a + h].
        return Minimum( a + Math.Max( 0, best - 1 ) * h, a + Math.Min( GlobalSamples, best + 1 ) * h );
    }
}
