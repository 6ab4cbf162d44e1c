namespace Allegro.Mathlib;

using System;

/// <summary>
/// C# Class for uniformly distributed random numbers  between 0 and 1.
/// Combines two multiplicative congruential generators and shuffles
/// the results through a table.
/// </summary>
public class UniformRandom2
    : IRandom
{
    /// <summary>
    /// The two moduli of the combined generator; each state update below uses Schrage's
    /// factorisation so that products never overflow int.
    /// </summary>
    private const int IM1 = 2147483563;
    private const int IM2 = 2147483399;

    /// <summary>
    /// Scales a state in 1..IM1-1 to a double strictly between 0 and 1.
    /// </summary>
    private const double AM = 1.0 / IM1;

    private const int IMM1 = (IM1 - 1);
    private const int IA1 = 40014;
    private const int IA2 = 40692;
    private const int IQ1 = 53668;
    private const int IQ2 = 52774;
    private const int IR1 = 12211;
    private const int IR2 = 3791;
    private const int NTAB = 32;
    /// <summary>
    /// This is the bucket width that maps _iy onto a shuffle-table index; with IMM1 = 2147483562
    /// and NTAB = 32 it gives 1 + 67111361 = 67111362, so j stays in 0..31.
    /// </summary>
    private const int NDIV = (1 + IMM1 / NTAB);

    private const double EPS = 1.2e-7;
    /// <summary>
    /// This is the cap that keeps DrawOne below 1.0, since AM * IMM1 could round up to 1.
    /// </summary>
    private const double RNMX = (1.0 - EPS);


    private int _iy;

    private int[] _iv;

    /// <summary>
    /// Overwritten by _Reinit with the seed, so this initial value is never used for drawing.
    /// </summary>
    private int _idum2 = 123456789;

    private int _seed;

    /// <summary>
    /// constructor with standard seed.
    /// </summary>
    public UniformRandom2()
        : this( DateTime.Now.GetHashCode() )
    {
    }

    /// <summary>
    /// constructor with specified seed.
    /// </summary>
    /// <param name="seed">the seed to use.</param>
    public UniformRandom2( int seed )
    {
        // A zero state would make the multiplicative generator stay at zero forever.
        if( seed == 0 )
        {
            seed = 1;
        }

        // Math.Abs(int.MinValue) throws OverflowException, so that seed cannot be used.
        _seed = Math.Abs( seed );

        _iv = new int[NTAB];

        _Reinit();
    }

    /// <summary>
    /// draw a single uniformly random number.
    /// </summary>
    /// <returns>a double precision number between 0 and 1.</returns>
    public double DrawOne()
    {
        double RetVal;
        int j;
        
        // Schrage step: k = seed / IQ1 keeps IA1 * (seed mod IQ1) and k * IR1 within int range; a
        // negative result wraps back by adding IM1.
        int k = _seed / IQ1;

        _seed = IA1 * ( _seed - k * IQ1 ) - k * IR1;
        if( _seed < 0 )
        {
            _seed += IM1;
        }
        
        k = _idum2 / IQ2;
        _idum2 = IA2 * ( _idum2 - k * IQ2 ) - k * IR2;
        if( _idum2 < 0 )
        {
            _idum2 += IM2;
        }

        // The previous output picks the table slot, which shuffles the order of outputs.
        j = _iy / NDIV;

        _iy = _iv[j] - _idum2;
        _iv[j] = _seed;
    
        // Combines both generators and folds the result into 1..IMM1, so the result is never zero.
        if( _iy < 1 )
        {
            _iy += IMM1;
        }

        var temp = AM * _iy;
        
        if( temp > RNMX )
        {
            RetVal = RNMX;
        }
        else
        {
            RetVal = temp;
        }
        
        return RetVal;
    }

    /// <summary>
    /// draw a vector of uniformly random numbers.
    /// </summary>
    /// <param name="n">the number of such numbers to draw.</param>
    /// <returns>a double precision array of numbers, each between
    /// 0 and 1.</returns>
    public double[] DrawMany( int n )
    {
        double[] retVal = new double[n];
        
        for( int i = 0; i < n; i++ )
        {
            retVal[i] = DrawOne();
        }
        return retVal;
    }

    private void _Reinit()
    {
        _idum2 = _seed;

        // Runs NTAB + 8 steps; the first 8 warm the generator up and are discarded, and the rest
        // fill the table from the top index down.
        for( int j = ( NTAB + 7 ); j >= 0; j-- )
        {
            int k = _seed / IQ1;

            _seed = IA1 * ( _seed - k * IQ1 ) - k * IR1;
            
            if( _seed < 0 )
            {
                _seed += IM1;
            }
            
            if( j < NTAB )
            {
                _iv[j] = _seed;
            }
        }
        
        // Seeds the shuffle index with a table entry so the first DrawOne has a valid slot.
        _iy = _iv[0];
    }
}
