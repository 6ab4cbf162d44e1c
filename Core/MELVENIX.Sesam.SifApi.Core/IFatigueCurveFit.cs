using System.Collections.Generic;
using MathNet.Numerics.LinearAlgebra.Double;

namespace MELVENIX.Sesam.SifApi.Core;

/// <summary>
/// Interface for fatigue data/S-N data as used by Sesam.
/// </summary>
public interface IFatigueCurveFitData
{
    /// <summary>
    /// Abscissas and Ordinates are paired by position, so both lists must have the same length.
    /// </summary>
    List<double> Abscissas { get; }

    List<double> Ordinates { get; }
}

/// <summary>
/// Interface for fatigue analysis as used by Sesam. Logarithm base 10 is used.
/// </summary>
public interface IFatigueCurveFit
{
    /// <summary>
    /// Fit coefficients. Compute evaluates the fit at x and ComputeDerivative gives its slope at x.
    /// </summary>
    double[] Coefficients { get; }

    double Compute(double x);

    double ComputeDerivative(double x);
}
