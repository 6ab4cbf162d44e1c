namespace Allegro.Mathlib;

/// <summary>
/// The interface for a uniform random number.
/// </summary>
public interface IRandom
{
    /// <summary>
    /// Draw a single uniformly random number.
    /// </summary>
    /// <returns>a double precision number between 0 and 1.</returns>
    double DrawOne();

    /// <summary>
    /// Draw a sequence of uniformly random numbers.
    /// </summary>
    /// <param name="n">the number of such numbers to draw.</param>
    /// <returns>a double precision array of numbers, each between 0 and 1.</returns>
    double[] DrawMany( int n );
}
