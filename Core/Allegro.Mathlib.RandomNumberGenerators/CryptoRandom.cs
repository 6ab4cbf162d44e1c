/*
 * Draws integers and doubles from the platform cryptographic generator, with methods shaped like
 * System.Random. Every call fills a fresh byte buffer. Once disposed, each draw throws
 * ObjectDisposedException.
 */
namespace Allegro.Mathlib.RandomNumberGenerators;

using System;
using System.Security.Cryptography;

public class CryptoRandom
    : IDisposable
{
    private readonly RandomNumberGenerator rng;
    private bool disposed;
    
    public CryptoRandom()
    {
        rng = RandomNumberGenerator.Create();
    }
    
    public int Next()
    {
        if (disposed) throw new ObjectDisposedException(nameof(CryptoRandom));
        
        byte[] randomBytes = new byte[4];
        rng.GetBytes(randomBytes);
        // Clears the sign bit so that, like Random.Next, the value is never negative.
        return BitConverter.ToInt32(randomBytes, 0) & int.MaxValue;
    }
    
    public int Next(int maxValue)
    {
        if (disposed) throw new ObjectDisposedException(nameof(CryptoRandom));
        
        if (maxValue < 0) throw new ArgumentOutOfRangeException(nameof(maxValue), "maxValue must be greater than or equal to 0.");
        // When maxValue is 0 or 1, the only possible result is 0.
        if (maxValue == 0) return 0;
        
        // Handle edge case for maxValue = 1
        if (maxValue == 1) return 0;
        
        // Calculate the largest bound not above int.MaxValue that is a multiple of maxValue
        int max = int.MaxValue - (int.MaxValue % maxValue);
        
        int randomResult;
        // Rejection sampling: draws at or above max are redrawn, so every residue is equally
        // likely. With maxValue = 10, max is 2147483640, and the seven values 2147483640 through
        // 2147483646 are discarded.
        do
        {
            byte[] randomBytes = new byte[4];
            rng.GetBytes(randomBytes);
            randomResult = BitConverter.ToInt32(randomBytes, 0) & int.MaxValue;
        } while (randomResult >= max);
        
        return randomResult % maxValue;
    }
    
    public double NextDouble()
    {
        if (disposed) throw new ObjectDisposedException(nameof(CryptoRandom));
        
        byte[] randomBytes = new byte[8];
        rng.GetBytes(randomBytes);
        ulong longValue = BitConverter.ToUInt64(randomBytes, 0);
        // Divides the 64-bit value by 2^64 to scale it into the unit interval.
        return longValue / ((double)ulong.MaxValue + 1.0);
    }
    
    public void Dispose()
    {
        // Repeated calls are harmless, because only the first one releases the generator.
        if (!disposed)
        {
            rng?.Dispose();
            disposed = true;
        }
    }
}
