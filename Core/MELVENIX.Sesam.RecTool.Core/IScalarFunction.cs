namespace MELVENIX.Sesam.RecTool.Core;

/// <summary>
/// Represents an interface for a scalar parametric function
///     f(t) -> x, where t in [tmin, tmax] and x in [xmin, xmax]
/// </summary>
public interface IScalarFunction
{
    /// <summary>
    /// Computes the value of the scalar function for the "independent variable" t.
    /// </summary>
    /// <param name="t">The independent variable as input to the scalar function.</param>
    /// <returns>The dependent variable that represents the evaluation of the scalar function at parameter t.</returns>
    double Value(double t);
}
