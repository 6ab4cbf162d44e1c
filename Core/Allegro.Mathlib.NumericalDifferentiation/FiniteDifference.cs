namespace Allegro.Mathlib.NumericalDifferentiation;

using System;

/// <summary>
/// Central difference with O(h^2) error; for f = x^2 at x = 3 with h = 0.1 it gives (9.61 - 8.41) /
/// 0.2 = 6.
/// </summary>
public class FiniteDifference
    : IDifferentiation
{
    /// <summary>
    /// The step size to use in computing df(x)/dx.  Since this
    /// quantity is only an approximation, the derivative calculation
    /// is defined as follows:  Each df(x)/dx is computed as
    /// (f(x+stepSize) - f(x-stepSize)) / (2*stepSize)  This definition
    /// approaches df(x)/dx in the limit stepSize->0, which is
    /// the correct definition for the derivative.
    /// </summary>
    public double StepSize
    {
        get; set;
    }

    /// <summary>
    /// The function whose derivative shall be calculated.
    /// </summary>
    public Func<double, double> Func
    {
        get; set;
    }

    public double Df( double x )
    {
        double h = StepSize;
        // Func must be set and StepSize must be nonzero, or this throws or divides by zero. Very
        // small h loses precision to cancellation.
        return ( Func.Invoke( x+h ) - Func.Invoke( x-h ) ) / (2.0 * h);
    }
}
