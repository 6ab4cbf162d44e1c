namespace Allegro.MathInterface;

using System;

/// <summary>
/// Integrates f over the interval from a to b.
/// </summary>
public interface IFunctionIntegrator
{
    public double Integrate(Func<double, double> f, double a, double b);

}

/// <summary>
/// Represents a function integrator interface that accepts a tolerance parameter
/// and otherwise operates like a regular function integrator.
/// </summary>
public interface IIterativeFunctionIntegrator
    : IFunctionIntegrator
{
    /// <summary>
    /// Convergence tolerance used by iterative schemes.
    /// </summary>
    double Tolerance { get; set; }
}
