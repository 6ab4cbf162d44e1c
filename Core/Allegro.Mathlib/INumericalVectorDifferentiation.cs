namespace Allegro.Mathlib;

/// <summary>
/// The interface for a numerical vector differentiation is
/// an interface that defines the stepwidth and the methods during
/// the differentiation operation.  The operation itslef is per se numeric,
/// since no closed form of the derivatives of the function is known.
/// </summary>
public interface INumericalVectorDifferentiation
    : IVectorDifferentiation
{
    /// <summary>
    /// The stepwidths to take when computing the partial derivatives.
    /// </summary>
    double[] StepSizes
    {
        // One step per component of the vector argument.
        get; set;
    }

    /// <summary>
    /// The differentiation method to use when computing df(x)/dx.
    /// </summary>
    IDifferentiation DifferentiationMethod
    {
        // The scalar method applied along each coordinate.
        get; set;
    }
}
