using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.Core;

/// <summary>
/// Cubic spline curve fit for stress extraction.
/// </summary>
public class FatigueCubicSplineFit : IFatigueCurveFit
{
    private readonly List<double[]> _coefficients;
    private readonly List<double> _abscissas;
    private readonly int _numberOfDataPoints;

    public FatigueCubicSplineFit(IFatigueCurveFitData fatigueCurveFitData)
    {
        _abscissas = fatigueCurveFitData.Abscissas;
        // CubSpl fills rows 1 to 3 in place, each with one entry per data point.
        _numberOfDataPoints = _abscissas.Count;

        _coefficients = new List<double[]>
        {
            fatigueCurveFitData.Ordinates.ToArray(),
            new double[_numberOfDataPoints],
            new double[_numberOfDataPoints],
            new double[_numberOfDataPoints],
        };

        // Free ends at both sides give a not-a-knot fit, or a line or parabola when there are 2 or
        // 3 points.
        CubicSplineFitStatic.CubSpl(_abscissas, _coefficients, _numberOfDataPoints, 0, 0);
    }

    /// <summary>
    /// A <see cref="double"/> array containing the polynomial 'f'-function coefficients.
    /// <para>
    /// Not yet supported in this implementation.
    /// </para>
    /// </summary>
    public double[] Coefficients =>
        throw new System.NotImplementedException($"{nameof(FatigueCubicSplineFit)}.{nameof(Coefficients)} -" +
                                                 " not available for the spline implementation.");

    /// <summary>
    /// Evaluate at x and find the corresponding f(x).
    /// </summary>
    public double Compute(double x)
    {
        // Locate "left ... right" interval in the _abscissas list
        CubicSplineFitStatic.Interv(_abscissas, _numberOfDataPoints - 1, x, out int left, out int _);

        // Local xValue
        double xValue = x - _abscissas[left - 1];

        // Rows 2 and 3 hold derivatives, so the /2 and /3 (together giving /6) turn them into
        // Taylor coefficients.
        return _coefficients[0][left - 1] + (xValue * (_coefficients[1][left - 1] + (xValue * (_coefficients[2][left - 1] + (xValue * _coefficients[3][left - 1] / 3e0)) / 2e0)));
    }

    /// <summary>
    /// Evaluate the spline at x and find the derivative values corresponding to.
    /// </summary>
    public double ComputeDerivative(double x)
    {
        // With k = 4 and j = 1, three terms are summed, giving the value rather than a derivative;
        // the method name suggests a derivative.
        return CubicSplineFitStatic.PpValu(_abscissas, _coefficients, _numberOfDataPoints - 1, 4, x, 1);
    }
}
