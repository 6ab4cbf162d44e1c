using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.Core;

/// <summary>
/// Degree two order two polynomial used for stress curve fit for consistent stress extraction
/// along beam and shell elements.
/// <para>
/// With this class the classic two order polynomial 'f(x)' is defined to e.g. compute the consistent stress.
/// </para>
/// </summary>
public class FatigueCurveFit2 : IFatigueCurveFit
{
    /// <summary>
    /// Coefficient a in the second order polynomial <i>f(x)</i> = a*x^2 + b*x + c.
    /// </summary>
    private readonly double _a;

    /// <summary>
    /// Coefficient b in the second order polynomial 'f(x)' = a*x^2 + b*x + c.
    /// </summary>
    private readonly double _b;

    /// <summary>
    /// Coefficient c in the second order polynomial 'f(x)' = a*x^2 + b*x + c.
    /// </summary>
    private readonly double _c;

    /// <summary>
    /// Coefficients for the polynomial (second order in two variables) for local stress extrapolation and surface
    /// stress extraction.
    /// </summary>
    /// <exception cref="System.ApplicationException"></exception>
    public FatigueCurveFit2(IFatigueCurveFitData fatigueCurveFitData)
    {
        // The names are swapped: 'ordinates' here holds the abscissas and 'lSum' holds the
        // ordinates.
        List<double> ordinates = fatigueCurveFitData.Abscissas;
        List<double> lSum = fatigueCurveFitData.Ordinates;

        // Exactly three points are required, because the fit interpolates rather than doing least
        // squares.
        if (!(ordinates.Count == 3 && lSum.Count == 3))
        {
            throw new System.ApplicationException("FatigueCurveFit2 - Corrupted data structure " +
                nameof(IFatigueCurveFitData) + ".");
        }

        // specific test for this class (since not every implementation could have this requirement)
        if (!(ordinates[0] < ordinates[1] && ordinates[1] < ordinates[2]))
        {
            throw new System.ApplicationException($"{nameof(FatigueCurveFit2)} - illegal abscissa points" +
                                                  " - required is: x_1 < x_2 < x_3");
        }

        double cHelp = ordinates[1] - ordinates[0];
        // a is the second divided difference, so points (0,0), (1,1), (2,4) give a = 1, b = 0, c =
        // 0.
        _a = ((lSum[2] - lSum[0]) / (ordinates[2] - ordinates[0]) -
              (lSum[1] - lSum[0]) / cHelp) / (ordinates[2] - ordinates[1]);
        _b = ((lSum[1] - lSum[0]) / cHelp) - (_a * (ordinates[1] + ordinates[0]));
        _c = lSum[0] - (((_a * ordinates[0]) + _b) * ordinates[0]);
    }

    /// <summary>
    /// A <see cref="double"/> array containing 'f(x)' = a*x^2 + b*x + c.
    /// </summary>
    public double[] Coefficients => [_a, _b, _c];

    /// <summary>
    /// Evaluate this polynomial with respect to the first coordinate value <param name="x"></param>.
    /// </summary>
    /// <param name="x"><see cref="double"/> math value.</param>
    /// <returns>The evaluated second order polynomial value for the independent parametric variable x.</returns>
    public double Compute(double x)
    {
        return ((_a * x) + _b) * x + _c;
    }

    /// <summary>
    /// Evaluates the derivative of the independent variable in the second order polynomial <i>f(x)</i> = a*x^2 + b*x + c.
    /// </summary>
    /// <param name="x"><see cref="double"/> math value.</param>
    /// <returns>The value of the first order derivative for the independent parametric variable x.</returns>
    public double ComputeDerivative(double x)
    {
        return 2e0 * _a * x + _b;
    }
}
