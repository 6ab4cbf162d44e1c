/*
 * Computes Bessel functions J and Y of real order with their derivatives, and spherical Bessel
 * functions derived from them. The private besseljy does all the numeric work and stores J, Y, J'
 * and Y' in instance fields along with the order and argument it used. jnu, ynu, jl and sphbesy
 * compare their inputs with those stored values and return cached results when both match. sphbes
 * calls besseljy at order n + 0.5 and rescales the results into spherical values. The cache fields
 * start at sentinels, so the first call on a new instance always computes.
 */
namespace Allegro.Mathlib.Functions;

using System;
using Allegro.Framework;


/// <summary>
/// Computes Bessel functions of fractional order and spherical Bessel functions.
/// </summary>
public class Bessel
{
    private const int NUSE1 = 7;

    private const int NUSE2 = 8;

    private const int MAXIT = 50000;

    private const double XMIN = 2.0;

    /// <summary>
    /// Floor substituted for near-zero denominators and continued-fraction terms, so the divisions
    /// in besseljy stay finite.
    /// </summary>
    public double FPMIN;

    /// <summary>
    /// Convergence tolerance for the continued fractions and the series in besseljy. Below this
    /// threshold, ratios such as sin(z)/z are replaced by their limit 1.
    /// </summary>
    public double EPS = 1.0e-16;

    /// <summary>
    /// Coefficient tables evaluated by chebev to get gam1 and gam2 in the small-x branch. NUSE1 and
    /// NUSE2 give how many entries of each table are used.
    /// </summary>
    private double[] c1;

    private double[] c2;

    /// <summary>
    /// Argument and order of the last besseljy call. jnu and ynu skip recomputation when both
    /// match.
    /// </summary>
    private double xo;

    private double nuo;

    /// <summary>
    /// J, Y, J' and Y' at (nuo, xo), written together by besseljy.
    /// </summary>
    private double jo;

    private double yo;

    private double jpo;

    private double ypo;

    /// <summary>
    /// Spherical values and derivatives for order sphno, written by sphbes.
    /// </summary>
    private double sphjo;

    private double sphyo;

    private double sphjpo;

    private double sphypo;

    private int sphno;

    public Bessel()
    {
        this.FPMIN = 1.0e-30;

        // Sentinel values that real inputs are not expected to match, so the first call always
        // computes.
        this.xo = 9.99e99;

        this.nuo = 9.99e99;

        this.sphno = -9999;

        this.c1 =
        new double[] {-1.142022680371168, 6.5165112670737e-3,
                                 3.087090173086e-4, -3.4706269649e-6,
                                 6.9437664e-9, 3.67795e-11,
                                 -1.356e-13};

        this.c2 =
        new double[] {1.843740587300905,-7.68528408447867e-2,
                                 1.2719271366546e-3,-4.9717367042e-6,
                                 -3.31261198e-8,2.423096e-10,
                                 -1.702e-13,-1.49e-15};
    }

    /// <summary>
    /// Computes the spherical Bessel function of the
    /// first kind, usually denoted as j_{n}(x) in the litterature.
    /// </summary>
    /// <param name="n">the order of the function.  Must hold that n = 0, 1, 2, ...
    /// </param>
    /// <param name="x">the argument for which the function shall be evaluated.</param>
    /// <returns>the value of the spherical bessel function of the first kind
    /// at x, with order n.</returns>
    public double jl(int n, double x)
    {
        // Recomputes only when n or x differs from the cached values; otherwise sphjo is returned
        // without any work.
        if( n != sphno || x != xo)
        {
            if( x > 0.0 )
            {
                this.sphbes( n,x );
            }
            else if( x == 0.0 )
            {
                // The cache is cleared for x = 0, so the next call computes again.
                sphno = -9999;
                if( n == 0 )
                {
                    sphjo = 1.0;
                }
                else
                {
                    sphjo = 0.0;
                }
            }
            else
            {
                throw new System.ArgumentException("Invalid argument to Bessel.jl: x must be >= 0");
            }
        }

        // A NaN result is replaced by zero only when x < n; for x >= n a NaN is returned as is.
        if( Double.IsNaN( sphjo ) && x < n )
        {
            sphjo = 0.00;
        }
        return sphjo;
    }

    private double sphbesy( int n, double x )
    {
        if( n != sphno || x != xo )
        {
            this.sphbes( n, x );
        }
        return sphyo;
    }

    /// <summary>
    /// Requires x &gt; 0 and nu &gt;= 0. A continued fraction first gives J'/J at nu. Downward
    /// recurrence over nl steps then reaches the reduced order xmu. There, Y and the normalization
    /// come from a series when x &lt; XMIN, or from a complex continued fraction otherwise. Finally
    /// the recurred J values are rescaled and Y is recurred upward back to nu. Throws
    /// AllegroException if any loop reaches MAXIT.
    /// </summary>
    private void besseljy( double nu, double x )
    {
        double pim = Math.PI;

        if( ( x <= 0.0 ) || ( nu < 0.0 ) )
        {
            throw new AllegroException( "bad arguments in besseljy" );
        }

        // nl is the number of downward steps. For example, nu = 2.5, x = 1 gives nl = 3 and xmu =
        // -0.5, while nu = 2.5, x = 10 gives nl = 0 and xmu = 2.5. For x < XMIN this keeps |xmu|
        // <= 0.5.
        int nl = ( x < XMIN ? (int)( nu + 0.5E0 ) : (int)( Math.Max( 0.0, nu - x + 1.5E0 ) ) );
        double xmu = nu - nl;
        double xmu2 = xmu * xmu;
        double xi = 1.0E0 / x;
        double xi2 = 2.0E0 * xi;
        // w = 2/(pi x) is the Wronskian linking J and Y; it fixes the absolute scale of the
        // results.
        double w = xi2 / pim;
        int isign = 1;
        double h = nu * xi;
        if( h < this.FPMIN )
        {
            h = this.FPMIN;
        }
        double b = xi2 * nu;
        double d = 0.0;
        double c = h;
        double del;
        int i;

        // continued fraction for the ratio of J and its derivative
        for( i = 0; i < Bessel.MAXIT; i++ )
        {
            b += xi2;
            d = b - d;
            if( Math.Abs( d ) < this.FPMIN )
            {
                d = this.FPMIN;
            }
            c = b - 1.0E0 / c;
            if( Math.Abs( c ) < this.FPMIN )
            {
                c = this.FPMIN;
            }
            d = 1.0E0 / d;
            del = c * d;
            h = del * h;
            // Flips isign on each negative denominator, so the start value below gets the sign of
            // J at nu.
            if( d < 0.0 )
            {
                isign = -isign;
            }
            if( Math.Abs( del - 1.0E0 ) <= this.EPS )
            {
                break;
            }
        }
        if( i >= Bessel.MAXIT )
        {
            throw new AllegroException( "x too large in besseljy; try asymptotic expansion" );
        }

        // Starts the recurrence from a tiny value with the tracked sign, since only ratios matter
        // until the final rescale. rjl1 and rjp1 keep this starting pair for that rescale.
        double rjl = isign * this.FPMIN;
        double rjpl = h * rjl;
        double rjl1 = rjl;
        double rjp1 = rjpl;
        double fact = nu * xi;
        for( int l = nl - 1; l >= 0; l-- )
        {
            double rjtemp = fact * rjl + rjpl;
            fact -= xi;
            rjpl = fact * rjtemp - rjl;
            rjl = rjtemp;
        }
        // Guards the division that forms f = J'/J at xmu.
        if( rjl == 0.0 )
        {
            rjl = this.EPS;
        }
        double f = rjpl / rjl;

        double rjmu;
        double rymu;
        double rymup;
        double ry1;

        if( x < XMIN )
        {
            double x2 = 0.5E0 * x;
            double pimu = pim * xmu;
            // fact is pimu/sin(pimu), replaced by its limit 1 near zero to avoid 0/0.
            fact = ( Math.Abs( pimu ) < this.EPS ? 1.0E0 : pimu / Math.Sin( pimu ) );
            d = -Math.Log( x2 );
            double e = xmu * d;
            double fact2 = ( Math.Abs( e ) < this.EPS ? 1.0E0 : Math.Sinh( e ) / e );
            // Maps xmu in [-0.5, 0.5] onto chebev's range: xmu = 0 gives -1, and xmu = ±0.5 gives
            // 1.
            double MyE = 8.0E0 * ( xmu * xmu ) - 1.0E0;
            double gam1 = this.chebev( this.c1, NUSE1, MyE );
            double gam2 = this.chebev( this.c2, NUSE2, MyE );
            double gamMinus = gam2 - xmu * gam1;
            double gamPlus = gam2 + xmu * gam1;
            double ff = 2.0E0 / pim * fact * ( gam1 * Math.Cosh( e ) + gam2 * fact2 * d );
            e = Math.Exp( e );
            double p = e / ( gamMinus * pim );
            double q = 1.0E0 / ( e * pim * gamPlus );
            double pimu2 = 0.5E0 * pimu;
            double fact3 = ( Math.Abs( pimu2 ) < this.EPS ? 1.0E0 : Math.Sin( pimu2 ) / pimu2 );
            double r = pim * pimu2 * fact3 * fact3;
            c = 1.0E0;
            d = -x2 * x2;
            double sum = ff + r * q;
            double sum1 = p;
            // Sums the series for Y at xmu and xmu+1, stopping once a term falls below EPS
            // relative to the running sum.
            for( i = 1; i <= Bessel.MAXIT; i++ )
            {
                ff = ( i * ff + p + q ) / ( i * i - xmu2 );
                c *= d / i;
                p /= i - xmu;
                q /= i + xmu;
                del = c * ( ff + r * q );
                sum += del;
                double del1 = c * p - i * del;
                sum1 += del1;
                if( Math.Abs( del ) < ( 1.0E0 + Math.Abs( sum ) ) * this.EPS )
                {
                    break;
                }
            }
            if( i > Bessel.MAXIT )
            {
                throw new AllegroException( "bessy series failed to converge" );
            }
            rymu = -sum;
            ry1 = -sum1 * xi2;
            rymup = xmu * xi * rymu - ry1;
            // With Y and Y' known at xmu, the Wronskian together with f yields J at xmu.
            rjmu = w / ( rymup - f * rymu );
        }
        else
        {
            // p and q accumulate a complex continued fraction; combined with f and w, they
            // determine J and Y at xmu.
            double a = 0.25E0 - xmu2;
            double p = -0.5E0 * xi;
            double q = 1.0E0;
            double br = 2.0E0 * x;
            double bi = 2.0E0;
            fact = a * xi / ( p * p + q * q );
            double cr = br + q * fact;
            double ci = bi + p * fact;
            double den = br * br + bi * bi;
            double dr = br / den;
            double di = -bi / den;
            double dlr = cr * dr - ci * di;
            double dli = cr * di + ci * dr;
            double temp = p * dlr - q * dli;
            q = p * dli + q * dlr;
            p = temp;
            for( i = 1; i < Bessel.MAXIT; i++ )
            {
                a += ( 2 * i );
                bi += 2.0E0;
                dr = a * dr + br;
                di = a * di + bi;
                if( Math.Abs( dr ) + Math.Abs( di ) < this.FPMIN )
                {
                    dr = this.FPMIN;
                }
                fact = a / ( cr * cr + ci * ci );
                cr = br + cr * fact;
                ci = bi - ci * fact;
                if( Math.Abs( cr ) + Math.Abs( ci ) < this.FPMIN )
                {
                    cr = this.FPMIN;
                }
                den = dr * dr + di * di;
                dr /= den;
                di /= -den;
                dlr = cr * dr - ci * di;
                dli = cr * di + ci * dr;
                temp = p * dlr - q * dli;
                q = p * dli + q * dlr;
                p = temp;
                if( Math.Abs( dlr - 1.0E0 ) + Math.Abs( dli ) <= this.EPS )
                {
                    break;
                }
            }
            if( i >= Bessel.MAXIT )
            {
                throw new AllegroException( "cf2 failed in besseljy" );
            }
            double gam = ( p - f ) / q;
            rjmu = Math.Sqrt( w / ( ( p - f ) * gam + q ) );
            // The square root loses the sign, so rjmu takes the sign of the recurred rjl.
            rjmu = SIGN( rjmu, rjl );
            rymu = rjmu * gam;
            rymup = rymu * ( p + q / gam );
            ry1 = xmu * xi * rymu - rymup;
        }

        // Scales the pair saved at nu by the ratio of the true to the recurred J at xmu, giving J
        // and J' at nu.
        fact = rjmu / rjl;
        jo = rjl1 * fact;
        jpo = rjp1 * fact;
        // Recurs Y upward from xmu to nu over the same nl steps.
        for( i = 1; i <= nl; i++ )
        {
            double rytemp = ( xmu + i ) * xi2 * ry1 - rymu;
            rymu = ry1;
            ry1 = rytemp;
        }
        yo = rymu;
        ypo = nu * xi * rymu - ry1;
        // Records the inputs, which the cache checks in the other methods compare against.
        xo = x;
        nuo = nu;
    }

    private double jnu( double nu, double x )
    {
        if( nu != nuo || x != xo )
        {
            besseljy( nu, x );
        }
        return jo;
    }

    private double ynu( double nu, double x )
    {
        if( nu != nuo || x != xo )
        {
            besseljy( nu, x );
        }
        return yo;
    }


    /// <summary>
    /// Requires n &gt;= 0 and x &gt; 0. Evaluates at order n + 0.5 and multiplies J and Y by par, a
    /// constant over sqrt(x). Each derivative also subtracts the value divided by 2x, following the
    /// product rule.
    /// </summary>
    private void sphbes( int n, double x )
    {
        double MyE;
        double fact;
        double fact2;
        double order;
        double par;

        double srpi2 = 1.2533141373155002512078826424055;

        if( n < 0 || x <= 0.0 )
        {
            throw new System.ArgumentException("bad arguments in sphbes");
        }

        order = n + 0.5;
        this.besseljy( order,x );

        par = srpi2/Math.Sqrt( x );
        MyE = 2.0E0 * x;
        fact = jo * par;
        sphjo = fact;
        fact2 = yo * par;
        sphyo = fact2;
        fact = jpo * par - fact/MyE;
        sphjpo = fact;
        fact2 = ypo * par-fact2/MyE;
        sphypo = fact2;
        sphno = n;
    }


    /// <summary>
    /// Clenshaw recurrence that evaluates a Chebyshev series of the first m coefficients at x, with
    /// c[0] at half weight.
    /// </summary>
    private double chebev( double[] c, int m, double x )
    {
        double retVal;

        double d2 = 0;
        double d1 = 0;
        for( int j = m-1;j >= 1;j-- )
        {
            double sd = d2;
            d2 = 2.0 * x * d2-d1+c[j];
            d1 = sd;
        }

        retVal = x * d2-d1+0.5 * c[0];
        return retVal;
    }

    /// <summary>
    /// Returns the magnitude of a with the sign of b, treating b = 0 as positive; for example
    /// SIGN(-3, 2) = 3 and SIGN(3, -2) = -3.
    /// </summary>
    private static double SIGN( double a, double b )
    {
        return ( b >= 0.0 ? ( a >= 0.0 ? (double)a : (double)( -a ) ) : ( a >= 0.0 ? (double)( -a ) : (double)a ) );
    }
} // Bessel
