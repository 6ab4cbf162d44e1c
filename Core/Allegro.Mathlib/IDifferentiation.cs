namespace Allegro.Mathlib;

using System;

/// <summary>
/// A numerical derivative of Func at a point, controlled by StepSize.
/// </summary>
public interface IDifferentiation
{
    /// <summary>
    /// The step size to use in computing df(x)/dx.
    /// </summary>
    double StepSize
    {
        get; set;
    }

    /// <summary>
    /// The function whose derivative shall be computed.
    /// </summary>
    Func<double, double> Func
    {
        get; set;
    }

    /// <summary>
    /// Func must be set before calling.
    /// </summary>
    double Df( double x );
}
