namespace Allegro.Mathlib;

using System;

/// <summary>
/// Interpolation of tabulated points (x ascending): piecewise linear, natural cubic spline, and a
/// cubic between two points with flat ends, each with its integral.
/// </summary>
public class Spline
{
    private readonly double[] _x;
    private readonly double[] _y;
    private readonly double[] _y2;

    public Spline( double[] x, double[] y )
    {
        _x = x;
        _y = y;
        _y2 = SecondDerivatives( x, y );
    }

    /// <summary>
    /// Second derivatives of the natural cubic spline through the points.
    /// </summary>
    private static double[] SecondDerivatives( double[] x, double[] y )
    {
        int n = x.Length;
        var y2 = new double[n];
        var u = new double[n];
        for( int i = 1; i < n - 1; i++ )
        {
            double sig = ( x[i] - x[i - 1] ) / ( x[i + 1] - x[i - 1] );
            double p = sig * y2[i - 1] + 2.0;
            y2[i] = ( sig - 1.0 ) / p;
            u[i] = ( y[i + 1] - y[i] ) / ( x[i + 1] - x[i] ) - ( y[i] - y[i - 1] ) / ( x[i] - x[i - 1] );
            u[i] = ( 6.0 * u[i] / ( x[i + 1] - x[i - 1] ) - sig * u[i - 1] ) / p;
        }
        for( int k = n - 2; k >= 0; k-- )
            y2[k] = y2[k] * y2[k + 1] + u[k];
        return y2;
    }

    /// <summary>
    /// Index of the interval [x[i], x[i+1]] that holds x; outside the table the end intervals.
    /// </summary>
    private static int Interval( double[] xa, int n, double x )
    {
        int i = Array.BinarySearch( xa, 0, n, x );
        if( i < 0 )
            i = ~i - 1;
        return Math.Max( 0, Math.Min( n - 2, i ) );
    }

    /// <summary>
    /// Piecewise linear value at x, extended linearly beyond the ends, and its slope.
    /// </summary>
    public double Linear( double x, out double derivative )
    {
        if( _x.Length == 1 )
        {
            derivative = 0;
            return _y[0];
        }
        int i = Interval( _x, _x.Length, x );
        derivative = ( _y[i + 1] - _y[i] ) / ( _x[i + 1] - _x[i] );
        return _y[i] + derivative * ( x - _x[i] );
    }

    /// <summary>
    /// Natural cubic spline through the first n points of xa, ya, at x, and its slope. The first
    /// argument is the caller's start value and is not used.
    /// </summary>
    public double Interpolate( int start, int n, double[] xa, double[] ya, double x, out double derivative )
    {
        var y2 = ReferenceEquals( xa, _x ) && ReferenceEquals( ya, _y ) ? _y2 : SecondDerivatives( xa, ya );
        if( n == 1 )
        {
            derivative = 0;
            return ya[0];
        }
        int i = Interval( xa, n, x );
        double h = xa[i + 1] - xa[i];
        double a = ( xa[i + 1] - x ) / h;
        double b = ( x - xa[i] ) / h;
        derivative = ( ya[i + 1] - ya[i] ) / h - ( 3 * a * a - 1 ) / 6 * h * y2[i] + ( 3 * b * b - 1 ) / 6 * h * y2[i + 1];
        return a * ya[i] + b * ya[i + 1] + ( ( a * a * a - a ) * y2[i] + ( b * b * b - b ) * y2[i + 1] ) * h * h / 6.0;
    }

    /// <summary>
    /// The cubic from (x0, y0) to (x1, y1) with zero slope at both ends.
    /// </summary>
    public double Cubic( double x, double x0, double y0, double x1, double y1 )
    {
        double t = ( x - x0 ) / ( x1 - x0 );
        return y0 + ( y1 - y0 ) * t * t * ( 3 - 2 * t );
    }

    public double LinearIntegrate( double x0, double x1 )
    {
        return Integrate( x0, x1, ( a, b ) =>
        {
            double fa = Linear( a, out _ ), fb = Linear( b, out _ );
            return 0.5 * ( fa + fb ) * ( b - a );
        } );
    }

    public double CubicSplineIntegrate( double x0, double x1 )
    {
        // Simpson's rule is exact for the cubic of each interval.
        return Integrate( x0, x1, ( a, b ) =>
        {
            double fa = Interpolate( 0, _x.Length, _x, _y, a, out _ );
            double fm = Interpolate( 0, _x.Length, _x, _y, 0.5 * ( a + b ), out _ );
            double fb = Interpolate( 0, _x.Length, _x, _y, b, out _ );
            return ( b - a ) / 6.0 * ( fa + 4 * fm + fb );
        } );
    }

    /// <summary>
    /// Integral of the flat-ended cubics between adjacent points, (0,1), (1,2) and (2,3).
    /// </summary>
    public double CubicIntegrate( double x0, double x1 )
    {
        return PairIntegrate( x0, x1, 1 );
    }

    /// <summary>
    /// Integral of the flat-ended cubics over the point pairs (0,1) and (2,3), as the bicubic
    /// spline interpolation gives them.
    /// </summary>
    public double BicubicSplineIntegrate( double x0, double x1 )
    {
        return PairIntegrate( x0, x1, 2 );
    }

    private double PairIntegrate( double x0, double x1, int step )
    {
        double sum = 0;
        for( int i = 0; i + 1 < _x.Length; i += step )
        {
            double a = Math.Max( x0, _x[i] ), b = Math.Min( x1, _x[i + 1] );
            if( b <= a )
                continue;
            double fa = Cubic( a, _x[i], _y[i], _x[i + 1], _y[i + 1] );
            double fm = Cubic( 0.5 * ( a + b ), _x[i], _y[i], _x[i + 1], _y[i + 1] );
            double fb = Cubic( b, _x[i], _y[i], _x[i + 1], _y[i + 1] );
            sum += ( b - a ) / 6.0 * ( fa + 4 * fm + fb );
        }
        return sum;
    }

    /// <summary>
    /// Sums the rule over the table intervals between x0 and x1 (negative when x1 is below x0).
    /// </summary>
    private double Integrate( double x0, double x1, Func<double, double, double> rule )
    {
        if( x1 < x0 )
            return -Integrate( x1, x0, rule );
        double sum = 0, a = x0;
        foreach( double node in _x )
        {
            if( node <= a )
                continue;
            if( node >= x1 )
                break;
            sum += rule( a, node );
            a = node;
        }
        return sum + ( x1 > a ? rule( a, x1 ) : 0 );
    }
}
