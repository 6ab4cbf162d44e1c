namespace Allegro.Mathlib;

/// <summary>
/// A generic interface for a probability distribution that is used to describe
/// what probabilities are associated with a set of random numbers.
/// </summary>
public interface IProbabilityDistribution
{
    /// <summary>
    /// Compute a probability density for x.
    /// </summary>
    /// <param name="x">the value at which the density shall be evaluated.</param>
    /// <returns>the density at x.</returns>
    double Density( double x );

    /// <summary>
    /// Compute the probability that the value of a random number x will be less than x.
    /// </summary>
    /// <param name="x">the value from which we want to check the probability.</param>
    /// <returns>the probability that the value of a random number x
    /// will be less than x.</returns>
    double Probability( double x );

    /// <summary>
    /// Compute the inverse of the probability distribution, that is,
    /// compute the value of a random number x,
    /// so that the probability that the value of that random number is less
    /// than x will be p.  Symbolically: probability(inverse(p)) = p.
    /// </summary>
    /// <param name="p">the probability that a random number will be less than x.</param>
    /// <returns>the value x of a random number whose probability of being less than x
    /// is p.
    /// </returns>
    double Inverse( double p );

    /// <summary>
    /// Transform a value x from the original distribution into the standard distribution.
    /// </summary>
    /// <param name="x">a value corresponding to the original distribution.</param>
    /// <returns>a value corresponding to the standard distribution of the original one.</returns>
    double FromStandardValue( double x );

    /// <summary>
    /// Transform a value x from the standard distribution into the original distribution.
    /// </summary>
    /// <param name="x">a value corresponding to the standard distribution of the original one.</param>
    /// <returns>a value corresponding to the original distribution.</returns>
    double ToStandardValue( double x );
}
