namespace Allegro.Mathlib;

using Allegro.MathInterface;

/// <summary>
/// Represents an object that can compute the derivative of a function
/// that takes a vector as an argument.
/// </summary>
public interface IVectorDifferentiation
{
    /// <summary>
    /// The function whose derivative shall be computed.
    /// </summary>
    VectorFunction
    Func
    {
        get; set;
    }

    /// <summary>
    /// Compute the gradient of the function func at the position
    /// specified in x.
    /// </summary>
    /// <param name="x">the position where the derivative shall be computed.</param>
    /// <param name="dfdx">the computed function gradient.</param>
    void Df( double[] x, double[] dfdx );
}
