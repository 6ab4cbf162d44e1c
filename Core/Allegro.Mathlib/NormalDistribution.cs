namespace Allegro.Mathlib;

using System;

/// <summary>
/// A class for normally distributed random variables.
/// </summary>
public class NormalDistribution
    : IProbabilityDistribution
{
    /// <summary>
    /// These static values are shared by all instances and precomputed for Probability and Inverse,
    /// which use sqrt(2), and Density, which uses sqrt(2 pi).
    /// </summary>
    private static double _sqrt2 = Math.Sqrt(2.0);

    private static double _sqrt2pi = Math.Sqrt(2.0 * Math.PI);

    private double _mean;

    private double _std;

    private double _var;

    private double _factor;

    /// <summary>
    /// Construct a normal distribution with mean and standard deviation.
    /// </summary>
    /// <param name="mean">the mean of the distribution.</param>
    /// <param name="stdev">the standard deviation.</param>
    public NormalDistribution(double mean, double stdev)
    {
        _mean = mean;
        _std = stdev;
        _var = _std * _std;
        // Normalising constant of the density; stdev must be nonzero, or it becomes infinity and
        // Density and ToStandardValue fail.
        _factor = 1.0 / (_std * _sqrt2pi);
    }

    /// <summary>
    /// The mean of the distribution.
    /// </summary>
    public double Mean
    {
        get
        {
            return _mean;
        }
    }

    /// <summary>
    /// The standard deviation.
    /// </summary>
    public double StdDev
    {
        get
        {
            return _std;
        }
    }

    /// <summary>
    /// Compute a probability density for x.
    /// </summary>
    /// <param name="x">the value at which the density shall be evaluated.</param>
    /// <returns>the density at x.</returns>
    public double Density(double x)
    {
        double temp1 = x - _mean;
        // Density at the mean equals _factor; with std 1 it is about 0.3989.
        return _factor * Math.Exp(-temp1 * temp1 / (2.0 * _var));
    }

    /// <summary>
    /// Compute the probability that the value of a normally distributed random number x
    /// will be less than x.
    /// </summary>
    /// <param name="x">the value from which we want to check the probability.</param>
    /// <returns>the probability that the value of a normally distributed random number x
    /// will be less than x.</returns>
    public double Probability(double x)
    {
        // CDF through erf; with x equal to the mean the argument is 0, giving 0.5.
        return 0.5 * ( 1.0 + Statistics.Erf((x - _mean) / (_sqrt2 * _std)) );
    }

    /// <summary>
    /// Compute the inverse of the probability distribution, that is,
    /// compute the value of a normally distributed random number x,
    /// so that the probability that the value of that number is less
    /// than x will be p.  Symbolically: probability(inverse(p)) = p.
    /// </summary>
    /// <param name="p">the probability that a normally distributed random number will be less than x.</param>
    /// <returns>the value x of a normally distributed random number whose probability of being less than x
    /// is p.
    /// </returns>
    public double Inverse(double p)
    {
        // Inverse CDF; p = 0.5 gives the mean, while p at 0 or 1 depends on how InvErf handles
        // plus or minus 1.
        return _mean + _std * _sqrt2 * Statistics.InvErf(2.0 * p - 1.0);
    }

    /// <summary>
    /// Transform a value x from the original distribution into the standard distribution.
    /// </summary>
    /// <param name="x">a value corresponding to the original distribution.</param>
    /// <returns>a value corresponding to the standard distribution of the original one.</returns>
    public double FromStandardValue(double x)
    {
        // The method names are swapped relative to their doc comments: this maps a standard value
        // z to mean + std*z.
        return _std * x + _mean;
    }

    /// <summary>
    /// Transform a value x from the standard distribution into the original distribution.
    /// </summary>
    /// <param name="x">a value corresponding to the standard distribution of the original one.</param>
    /// <returns>a value corresponding to the original distribution.</returns>
    public double ToStandardValue(double x)
    {
        // Maps x to its z-score; for mean 10 and std 2, x = 14 gives 2.
        return (x - _mean) / _std;
    }
}
