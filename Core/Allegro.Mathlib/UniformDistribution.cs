namespace Allegro.Mathlib;

using System;

/// <summary>
/// A class for uniformly distributed random variables.
/// </summary>
public class UniformDistribution
    : IProbabilityDistribution
{
    private double _min;

    private double _max;

    private double _coreDensity;

    /// <summary>
    /// Construct a uniform distribution between min and max values.
    /// </summary>
    /// <param name="min">the minimum value.</param>
    /// <param name="max">the maximum value.</param>
    /// <remarks>Note that min and max will be sorted before use, that is,
    /// the given values are allowed to be in either order.
    /// </remarks>
    public UniformDistribution(double min, double max)
    {
        // The bounds are sorted so the order of arguments does not matter.
        _min = Math.Min(min, max);
        _max = Math.Max(min, max);

        // If min equals max the density is infinite, and Probability and ToStandardValue divide by
        // zero.
        _coreDensity = 1.0 / (_max - _min);
    }

    /// <summary>
    /// Minimum boundary.
    /// </summary>
    public double Min
    {
        get
        {
            return _min;
        }
    }

    /// <summary>
    /// Max boundary.
    /// </summary>
    public double Max
    {
        get
        {
            return _max;
        }
    }

    /// <summary>
    /// Compute a probability density for x.
    /// </summary>
    /// <param name="x">the value at which the density shall be evaluated.</param>
    /// <returns>the density at x.</returns>
    public double Density(double x)
    {
        double retVal = 0;

        // Both ends are included, so the density is nonzero at min and at max.
        if( x >= _min && x <= _max )
        {
            retVal = _coreDensity;
        }

        return retVal;
    }

    /// <summary>
    /// Compute the probability that the value of a uniformly distributed random number x
    /// will be less than x.
    /// </summary>
    /// <param name="x">the value from which we want to check the probability.</param>
    /// <returns>the probability that the value of a uniformly distributed random number x
    /// will be less than x.</returns>
    public double Probability(double x)
    {
        double retVal;

        // Linear CDF; on [2, 6], x = 3 gives 0.25. Values above max clamp to 1 and values below
        // min to 0.
        if( x >= _min && x <= _max )
        {
            retVal = (x - _min) / (_max - _min);
        }
        else if( x > _max )
        {
            retVal = 1.0;
        }
        else
        {
            retVal = 0.0;
        }

        return retVal;
    }

    /// <summary>
    /// Compute the inverse of the probability distribution, that is,
    /// compute the value of a uniformly distributed random number x,
    /// so that the probability that the value of that number is less
    /// than x will be p.  Symbolically: probability(inverse(p)) = p.
    /// </summary>
    /// <param name="p">the probability that a uniformly distributed random number will be less than x.</param>
    /// <returns>the value x of a uniformly distributed random number whose probability of being less than x
    /// is p.
    /// </returns>
    public double Inverse(double p)
    {
        double ret;

        // Interior p is interpolated linearly; p = 0.25 on [2, 6] gives 3.
        if( p > 0.0 && p < 1.0 )
        {
            ret = _min + p * (_max - _min);
        }
        else if( p == 1.0 )
        {
            ret = _max;
        }
        else if( p == 0.0 )
        {
            ret = _min;
        }
        else
        {
            throw new ArgumentException("Probability argument must not be greater than 1 or less than 0");
        }

        return ret;
    }

    /// <summary>
    /// Transform a value x from the original distribution into the standard distribution.
    /// </summary>
    /// <param name="x">a value corresponding to the original distribution.</param>
    /// <returns>a value corresponding to the standard distribution of the original one.</returns>
    public double FromStandardValue(double x)
    {
        // The method names are swapped relative to their doc comments: this maps u in [0,1] onto
        // [min, max]; on [2, 6], 0.5 gives 4.
        return x * (_max - _min) + _min;
    }

    /// <summary>
    /// Transform a value x from the standard distribution into the original distribution.
    /// </summary>
    /// <param name="x">a value corresponding to the standard distribution of the original one.</param>
    /// <returns>a value corresponding to the original distribution.</returns>
    public double ToStandardValue(double x)
    {
        // Maps x to its fraction of the range; no clamping is done outside [min, max].
        return (x - _min) / (_max - _min);
    }
}
