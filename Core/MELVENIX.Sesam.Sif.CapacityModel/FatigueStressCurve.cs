using System;
using System.Collections.Generic;
using System.Globalization;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Implements a stress curve used for computation of stress ranges for non-linear stress behaviour.
/// </summary>
public class FatigueStressCurve : IFatigueStressCurve
{
    /// <summary>
    /// Taken from the first y point; every other point must match it.
    /// </summary>
    private readonly int _numberOfComponents;
    private readonly List<IFatigueCurveFit> _curveFit;

    /// <summary>
    /// Initializes a new instance of the <see cref="FatigueStressCurve"/> class.
    /// </summary>
    /// <param name="x"> the abscissa value for the (x, y) data. </param>
    /// <param name="y"> the ordinate value for the (x, y) data. </param>
    /// <param name="order"> the order of the stress curve. </param>
    /// <param name="spline"> designates whether to use non-interpolated spline fits to the data, rather than standard polynomial fits. </param>
    public FatigueStressCurve(List<double> x, List<List<double>> y, int order = 2, bool spline = false)
    {
        // A fit of the given order needs more points than the order, so the default order 2 needs
        // at least 3 points in x and in y.
        if (x.Count > order && y.Count > order)
        {
            _curveFit = new List<IFatigueCurveFit>();
            _numberOfComponents = 0;
            bool useFirst = true;
            foreach (List<double> yValues in y)
            {
                if (useFirst)
                {
                    _numberOfComponents = yValues.Count;
                    useFirst = false;
                }
                else
                {
                    if (_numberOfComponents != yValues.Count)
                    {
                        throw new ApplicationException("FatigueStressCurve - the number of stress components must be the same for all points on the stress curves.");
                    }
                }

                // One fit is built for each entry of y, each against the full x list.
                _curveFit.Add(FatigueCurveFitFactory.Create(FatigueCurveFitDataFactory.Create(x, yValues), order, spline));
            }
        }
        else
        {
            throw new ApplicationException("FatigueStressCurve - the number of x and y data points must be larger than the order = " + order.ToString(CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Computes the stress at the bounds.
    /// </summary>
    /// <param name="x"> An array with the lower and upper x-values of the stress functions. </param>
    /// <returns> a list with the stress values at the lower and upper bounds. </returns>
    public List<double[]> Compute(List<double> x)
    {
        if (x.Count == 2)
        {
            // Row 0 holds the values at the lower bound and row 1 at the upper bound, with one
            // column per fit. This assumes the fit count does not exceed the component count.
            List<double[]> cmp = [new double[_numberOfComponents], new double[_numberOfComponents]];
            int id = 0;
            foreach (IFatigueCurveFit fit in _curveFit)
            {
                cmp[0][id] = fit.Compute(x[0]);
                cmp[1][id] = fit.Compute(x[1]);
                id++;
            }

            return cmp;
        }

        throw new ApplicationException("FatigueStressCurve.Compute - the x vector is required to be of length 2, the length = " + x.Count.ToString(CultureInfo.InvariantCulture));
    }
}
