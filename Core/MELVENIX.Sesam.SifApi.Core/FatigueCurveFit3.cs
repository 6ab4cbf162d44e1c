using System;
using System.Collections.Generic;
using MathNet.Numerics.LinearAlgebra.Double;

namespace MELVENIX.Sesam.SifApi.Core;

/// <summary>
/// Polynomial fit of degree three (3) used for stress curve fit.
/// <para>
/// With this class the classic polynomial 'f(x)' is defined to e.g. compute the consistent stress.
/// </para>
/// </summary>
public class FatigueCurveFit3 : IFatigueCurveFit
{
    /// <summary>
    /// Coefficient third order in the polynomial 'f(x)' = a*x^3 + b*x^2 + c*x + d.
    /// </summary>
    private readonly double _a;

    /// <summary>
    /// Coefficient second order in the polynomial 'f(x)' = a*x^3 + b*x^2 + c*x + d.
    /// </summary>
    private readonly double _b;

    /// <summary>
    /// Coefficient first order in the polynomial 'f(x)' = a*x^3 + b*x^2 + c*x + d.
    /// </summary>
    private readonly double _c;

    /// <summary>
    /// Coefficient zero order in the polynomial 'f(x)' = a*x^3 + b*x^2 + c*x + d.
    /// </summary>
    private readonly double _d;

    /// <summary>
    /// Coefficients for the polynomial (third order in one variables) for local stress extrapolation and surface
    /// stress extraction.
    /// </summary>
    /// <exception cref="ApplicationException"></exception>
    public FatigueCurveFit3(IFatigueCurveFitData fatigueCurveFitData, bool explicitSolution = true)
    {
        // 'ordinates' holds the abscissas here.
        List<double> ordinates = fatigueCurveFitData.Abscissas;
        List<double> values = fatigueCurveFitData.Ordinates;

        // Exactly four points are needed for a unique cubic.
        if (!(ordinates.Count == 4 && values.Count == 4))
        {
            throw new System.ApplicationException($"{nameof(FatigueCurveFit3)} - Corrupted data structure " +
                                                  $"{nameof(IFatigueCurveFitData)}.");
        }

        // specific test for this class (since not every implementation could have this requirement)
        if (!(ordinates[0] < ordinates[1] && ordinates[1] < ordinates[2] && ordinates[2] < ordinates[3]))
        {
            throw new System.ApplicationException($"{nameof(FatigueCurveFit3)} - illegal abscissa points" +
                                                  " - required is: x_1 < x_2 < x_3 < x_4");
        }

        double[] sumTemp = values.ToArray();

        // Both paths should give the same coefficients; the explicit path avoids building and
        // solving a matrix.
        if (explicitSolution)
        {
            (_a, _b, _c, _d) = ExplicitSolution(ordinates[0], ordinates[1],
                ordinates[2], ordinates[3],
                sumTemp[0], sumTemp[1], sumTemp[2], sumTemp[3]);
        }
        else
        {
            // The array is column-major, so this forms the Vandermonde matrix with rows [1, x, x²,
            // x³].
            double[] matrixHelp =
            {
                1.0e0, 1.0e0, 1.0e0, 1.0e0,
                ordinates[0], ordinates[1], ordinates[2], ordinates[3],
                Math.Pow(ordinates[0], 2), Math.Pow(ordinates[1], 2),
                Math.Pow(ordinates[2], 2), Math.Pow(ordinates[3], 2),
                Math.Pow(ordinates[0], 3), Math.Pow(ordinates[1], 3),
                Math.Pow(ordinates[2], 3), Math.Pow(ordinates[3], 3)
            };
            DenseVector vectorHelp = DenseVector.OfArray(sumTemp);

            var result = DenseMatrix.OfColumnMajor(4, 4, matrixHelp).Solve(vectorHelp);
            // The solution comes back ordered d, c, b, a, which is lowest power first.
            _d = result[0];
            _c = result[1];
            _b = result[2];
            _a = result[3];
        }
    }

    /// <summary>
    /// A <see cref="double"/> array containing 'f'(x) = a*x^3 + b*x^2 + c*x + d.
    /// </summary>
    public double[] Coefficients => [_a, _b, _c, _d];

    /// <summary>
    /// Evaluate this polynomial with respect to the first coordinate value <param name="x"></param>.
    /// </summary>
    /// <param name="x"><see cref="double"/> math value.</param>
    /// <returns>The evaluated third order polynomial value for the independent parametric variable x.</returns>
    public double Compute(double x)
    {
        return (((_a * x + _b) * x + _c) * x) + _d;
    }

    /// <summary>
    /// Evaluates the derivative of the independent variable in the third order polynomial
    /// <i>f(x)</i> = a*x^3 + b*x^2 + c*x + d.
    /// </summary>
    /// <param name="x"><see cref="double"/> math value.</param>
    /// <returns>The value of the first order derivative for the independent parametric variable x.</returns>
    public double ComputeDerivative(double x)
    {
        return (((3e0 * _a) * x) + (2e0 * _b)) * x + _c;
    }

    /// <summary>
    /// A helper method for class <see cref="FatigueCurveFit3"/> in the constructor, where the information
    /// <see cref="FatigueCurveFit3._a"/>, <see cref="FatigueCurveFit3._b"/>, <see cref="FatigueCurveFit3._c"/> and
    /// <see cref="FatigueCurveFit3._d"/> can be computed,
    /// </summary>
    private static (double, double, double, double) ExplicitSolution(
        double x1,
        double x2,
        double x3,
        double x4,
        double y1,
        double y2,
        double y3,
        double y4)
    {
        double x1_2 = x1 * x1;
        double x2_2 = x2 * x2;
        double x3_2 = x3 * x3;
        double x4_2 = x4 * x4;
        double x1_3 = x1_2 * x1;
        double x2_3 = x2_2 * x2;
        double x3_3 = x3_2 * x3;
        double x4_3 = x4_2 * x4;

        double x1_2x2_3 = x1_2 * x2_3;
        double x1_2x3_3 = x1_2 * x3_3;
        double x1_2x4_3 = x1_2 * x4_3;
        double x1_3x2_2 = x1_3 * x2_2;
        double x1_3x3_2 = x1_3 * x3_2;
        double x1_3x4_2 = x1_3 * x4_2;
        double x2_2x3_3 = x2_2 * x3_3;
        double x2_2x4_3 = x2_2 * x4_3;
        double x2_3x3_2 = x2_3 * x3_2;
        double x2_3x4_2 = x2_3 * x4_2;
        double x3_2x4_3 = x3_2 * x4_3;
        double x3_3x4_2 = x3_3 * x4_2;

        // These are cofactors of the Vandermonde matrix; each coefficient is the cofactors dotted
        // with y, divided by the determinant.
        double cofD1 = (x3_2x4_3 - x3_3x4_2) * x2 + (x2_3x4_2 - x2_2x4_3) * x3 + (x2_2x3_3 - x2_3x3_2) * x4;
        double cofD2 = (x3_3x4_2 - x3_2x4_3) * x1 + (x1_2x4_3 - x1_3x4_2) * x3 + (x1_3x3_2 - x1_2x3_3) * x4;
        double cofD3 = (x2_2x4_3 - x2_3x4_2) * x1 + (x1_3x4_2 - x1_2x4_3) * x2 + (x1_2x2_3 - x1_3x2_2) * x4;
        double cofD4 = (x2_3x3_2 - x2_2x3_3) * x1 + (x1_2x3_3 - x1_3x3_2) * x2 + (x1_3x2_2 - x1_2x2_3) * x3;

        double cofC1 = x2_3x3_2 + x3_3x4_2 + x2_2x4_3 - (x2_2x3_3 + x2_3x4_2 + x3_2x4_3);
        double cofC2 = x1_2x3_3 + x1_3x4_2 + x3_2x4_3 - (x1_3x3_2 + x3_3x4_2 + x1_2x4_3);
        double cofC3 = x1_3x2_2 + x2_3x4_2 + x1_2x4_3 - (x1_2x2_3 + x1_3x4_2 + x2_2x4_3);
        double cofC4 = x1_2x2_3 + x1_3x3_2 + x2_2x3_3 - (x1_3x2_2 + x2_3x3_2 + x1_2x3_3);

        double cofB1 = (x3_3 - x4_3) * x2 + (x4_3 - x2_3) * x3 + (x2_3 - x3_3) * x4;
        double cofB2 = (x4_3 - x3_3) * x1 + (x1_3 - x4_3) * x3 + (x3_3 - x1_3) * x4;
        double cofB3 = (x2_3 - x4_3) * x1 + (x4_3 - x1_3) * x2 + (x1_3 - x2_3) * x4;
        double cofB4 = (x3_3 - x2_3) * x1 + (x1_3 - x3_3) * x2 + (x2_3 - x1_3) * x3;

        double cofA1 = (x4_2 - x3_2) * x2 + (x2_2 - x4_2) * x3 + (x3_2 - x2_2) * x4;
        double cofA2 = (x3_2 - x4_2) * x1 + (x4_2 - x1_2) * x3 + (x1_2 - x3_2) * x4;
        double cofA3 = (x4_2 - x2_2) * x1 + (x1_2 - x4_2) * x2 + (x2_2 - x1_2) * x4;
        double cofA4 = (x2_2 - x3_2) * x1 + (x3_2 - x1_2) * x2 + (x1_2 - x2_2) * x3;

        // The determinant is non-zero only when the x values are distinct, which the caller
        // checks.
        double determinant = cofC1 * x1 + cofC2 * x2 + cofC3 * x3 + cofC4 * x4;

        determinant = 1e0 / determinant;

        double cdd = (cofD1 * y1 + cofD2 * y2 + cofD3 * y3 + cofD4 * y4) * determinant;
        double cdc = (cofC1 * y1 + cofC2 * y2 + cofC3 * y3 + cofC4 * y4) * determinant;
        double cdb = (cofB1 * y1 + cofB2 * y2 + cofB3 * y3 + cofB4 * y4) * determinant;
        // The tuple is returned in the order (a, b, c, d).
        return ((cofA1 * y1 + cofA2 * y2 + cofA3 * y3 + cofA4 * y4) * determinant, cdb, cdc, cdd);
    }
}
