namespace Allegro.Mathlib;

using System;
using Allegro.MathInterface;

/// <summary>
/// A system f(x) = 0 of n equations in n unknowns with its Jacobian.
/// </summary>
public interface IJacobianSystem
{
    void Evaluate( double[] x, double[] f );

    void Jacobian( double[] x, double[,] j );
}

/// <summary>
/// One equation f(x) = 0 with the derivative taken as a central difference of step h.
/// </summary>
public class FDJacobian : IJacobianSystem
{
    private readonly Func<double, double> _f;
    private readonly double _h;

    public FDJacobian( Func<double, double> f, double h )
    {
        _f = f;
        _h = h;
    }

    public void Evaluate( double[] x, double[] f ) => f[0] = _f( x[0] );

    public void Jacobian( double[] x, double[,] j ) => j[0, 0] = ( _f( x[0] + _h ) - _f( x[0] - _h ) ) / ( 2 * _h );
}

public delegate FDf FunctionAndDerivativeValuesDelegate( double x );

/// <summary>
/// One equation f(x) = 0 whose function gives its own derivative.
/// </summary>
public class AnalyticalPrimitiveFunctionDfImpl : IJacobianSystem
{
    private readonly FunctionAndDerivativeValuesDelegate _f;

    public AnalyticalPrimitiveFunctionDfImpl( FunctionAndDerivativeValuesDelegate f )
    {
        _f = f;
    }

    public void Evaluate( double[] x, double[] f ) => f[0] = _f( x[0] ).F;

    public void Jacobian( double[] x, double[,] j ) => j[0, 0] = _f( x[0] ).Df;
}

/// <summary>
/// A system of equations whose Jacobian is taken by forward differences of the given steps.
/// </summary>
public class NewtonJacobian : IJacobianSystem
{
    private readonly VectorFunc _f;
    private readonly double[] _steps;

    public NewtonJacobian( VectorFunc f, double[] steps )
    {
        _f = f;
        _steps = steps;
    }

    public void Evaluate( double[] x, double[] f ) => Array.Copy( _f( x ), f, f.Length );

    public void Jacobian( double[] x, double[,] j )
    {
        var f0 = _f( x );
        for( int k = 0; k < x.Length; k++ )
        {
            var xk = (double[])x.Clone();
            xk[k] += _steps[k];
            var fk = _f( xk );
            for( int i = 0; i < f0.Length; i++ )
                j[i, k] = ( fk[i] - f0[i] ) / _steps[k];
        }
    }
}

/// <summary>
/// Newton's method with step halving on f(x) = 0: converged when every |dx| is within the x
/// tolerances or every |f| within the f tolerances. ComputeZero returns 0 when converged, 1 when
/// the iterations ran out and 2 for a singular Jacobian.
/// </summary>
public class HybridNonlinearEquationsSolver
{
    private readonly IJacobianSystem _system;
    private double[] _tolerancesX;
    private double[] _tolerancesF;
    private int _maxIterations = 50;

    public HybridNonlinearEquationsSolver( IJacobianSystem system )
    {
        _system = system;
    }

    public void SetTolerancesX( double[] tolerances ) => _tolerancesX = tolerances;

    public void SetTolerancesF( double[] tolerances ) => _tolerancesF = tolerances;

    public void SetMaxIterations( int maxIterations ) => _maxIterations = maxIterations;

    public int ComputeZero( double[] x )
    {
        return ComputeZero( x, null );
    }

    /// <summary>
    /// Solves in place in x; the callback gets x, f(x) and the largest |f| and |dx| of each
    /// iteration.
    /// </summary>
    public int ComputeZero( double[] x, Action<double[], double[], double, double> callback )
    {
        int n = x.Length;
        var f = new double[n];
        var j = new double[n, n];
        _system.Evaluate( x, f );
        for( int iteration = 0; iteration < _maxIterations; iteration++ )
        {
            if( Within( f, _tolerancesF ) )
                return 0;
            _system.Jacobian( x, j );
            var dx = SolveLinear( j, Negate( f ) );
            if( dx == null )
                return 2;

            // Halve the step while it does not reduce |f|.
            double norm = Norm( f ), lambda = 1;
            var xNew = new double[n];
            var fNew = new double[n];
            for( int halvings = 0; ; halvings++ )
            {
                for( int i = 0; i < n; i++ )
                    xNew[i] = x[i] + lambda * dx[i];
                _system.Evaluate( xNew, fNew );
                if( Norm( fNew ) < norm || halvings == 20 )
                    break;
                lambda /= 2;
            }
            for( int i = 0; i < n; i++ )
                dx[i] *= lambda;
            Array.Copy( xNew, x, n );
            Array.Copy( fNew, f, n );
            callback?.Invoke( x, f, Norm( f ), Norm( dx ) );
            if( Within( dx, _tolerancesX ) || Within( f, _tolerancesF ) )
                return 0;
        }
        return 1;
    }

    private static bool Within( double[] v, double[] tolerances )
    {
        if( tolerances == null || tolerances.Length == 0 )
            return false;
        for( int i = 0; i < v.Length; i++ )
            if( double.IsNaN( v[i] ) || Math.Abs( v[i] ) > tolerances[Math.Min( i, tolerances.Length - 1 )] )
                return false;
        return true;
    }

    private static double Norm( double[] v )
    {
        double max = 0;
        foreach( var e in v )
            max = Math.Max( max, Math.Abs( e ) );
        return max;
    }

    private static double[] Negate( double[] v )
    {
        var r = new double[v.Length];
        for( int i = 0; i < v.Length; i++ )
            r[i] = -v[i];
        return r;
    }

    /// <summary>
    /// Gaussian elimination with partial pivoting; null for a singular matrix.
    /// </summary>
    private static double[] SolveLinear( double[,] a, double[] b )
    {
        int n = b.Length;
        a = (double[,])a.Clone();
        for( int k = 0; k < n; k++ )
        {
            int p = k;
            for( int i = k + 1; i < n; i++ )
                if( Math.Abs( a[i, k] ) > Math.Abs( a[p, k] ) )
                    p = i;
            if( a[p, k] == 0 || double.IsNaN( a[p, k] ) )
                return null;
            for( int c = 0; c < n; c++ )
                ( a[k, c], a[p, c] ) = ( a[p, c], a[k, c] );
            ( b[k], b[p] ) = ( b[p], b[k] );
            for( int i = k + 1; i < n; i++ )
            {
                double m = a[i, k] / a[k, k];
                for( int c = k; c < n; c++ )
                    a[i, c] -= m * a[k, c];
                b[i] -= m * b[k];
            }
        }
        var x = new double[n];
        for( int i = n - 1; i >= 0; i-- )
        {
            double s = b[i];
            for( int c = i + 1; c < n; c++ )
                s -= a[i, c] * x[c];
            x[i] = s / a[i, i];
        }
        return x;
    }
}
