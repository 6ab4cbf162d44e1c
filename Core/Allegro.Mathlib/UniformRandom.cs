namespace Allegro.Mathlib;

using System;
using Allegro.Mathlib.RandomNumberGenerators;

/// <summary>
/// C# Class for uniformly distributed random numbers  between 0 and 1.
///
/// The class supports both standard (non-cryptographic) random number generation
/// using the System.Random class, as well as cryptographically secure random number
/// generation using the CryptoRandom class.
/// </summary>
public class UniformRandom
    : IRandom
{
    /// <summary>
    /// Every draw is delegated to this generator, so the seed and secure mode chosen at
    /// construction fix the whole sequence.
    /// </summary>
    private DualModeRandom _random;
    
    /// <summary>
    /// constructor with standard seed.
    /// </summary>
    /// <param name="isSecure">A boolean indicating whether cryptographically secure random generation should be used.
    /// Defaults to false.</param>
    public UniformRandom(bool isSecure = false) : 
        this( DateTime.Now.GetHashCode(), isSecure )
    {
    }

    /// <summary>
    /// constructor with specified seed.
    /// </summary>
    /// <param name="seed">the seed to use.</param>
    /// <param name="isSecure">A boolean indicating whether cryptographically secure random generation should be used.
    /// Defaults to false.</param>
    public UniformRandom( int seed, bool isSecure = false )
    {
        // When isSecure is true the seed is ignored, so secure sequences cannot be reproduced.
        _random = new DualModeRandom(seed, isSecure);
    }
    
    /// <summary>
    /// draw a single uniformly random number.
    /// </summary>
    /// <returns>a double precision number between 0 and 1.</returns>
    public double DrawOne()
    {
        return _random.NextDouble();
    }
    
    /// <summary>
    /// draw a vector of uniformly random numbers.
    /// </summary>
    /// <param name="n">the number of such numbers to draw.</param>
    /// <returns>a double precision array of numbers, each between
    /// 0 and 1.</returns>
    public double[] DrawMany( int n )
    {
        // A negative n throws from the array allocation, and zero returns an empty array.
        double[] retVal = new double[n];
        for( int i = 0; i < n; i++ )
        {
            retVal[i] = DrawOne();
        }
        
        return retVal;
    }
}
