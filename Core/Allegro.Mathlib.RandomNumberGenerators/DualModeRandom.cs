/*
 * Wraps either a seeded System.Random or a CryptoRandom, chosen once at construction, and forwards
 * every draw to it. Exactly one of the two fields is set, which the null-forgiving accesses rely
 * on.
 */
namespace Allegro.Mathlib.RandomNumberGenerators;

using System;

public class DualModeRandom : IDisposable
{
    private readonly Random? random;
    private readonly CryptoRandom? secureRandom;
    private readonly bool isSecure;

    /// <summary>
    /// Without an explicit seed, the hash of the current time is used as the seed.
    /// </summary>
    public DualModeRandom(bool isSecure = false) : this(DateTime.Now.GetHashCode(), isSecure)
    {
        
    }
    
    public DualModeRandom(int seed, bool isSecure = false)
    {
        this.isSecure = isSecure;
        
        // In secure mode the seed is ignored.
        if (isSecure)
        {
            this.secureRandom = new CryptoRandom();
        }
        else
        {
            this.random = new Random(seed);
        }
    }
    
    public double NextDouble()
    {
        if (isSecure)
            return secureRandom!.NextDouble();
        else
            return random!.NextDouble();
    }
    
    public int Next()
    {
        if (isSecure)
            return secureRandom!.Next();
        else
            return random!.Next();
    }
    
    public int Next(int maxValue)
    {
        if (isSecure)
            return secureRandom!.Next(maxValue);
        else
            return random!.Next(maxValue);
    }

    /// <summary>
    /// Only the CryptoRandom needs disposing, because System.Random is not IDisposable.
    /// </summary>
    public void Dispose()
    {
        if (isSecure)
            secureRandom?.Dispose();
    }
}
