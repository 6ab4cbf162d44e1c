using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Implements a stress curve factory.
/// </summary>
public static class FatigueStressCurveFactory
{
    /// <summary>
    /// Create a stress curve.
    /// </summary>
    /// <param name="x"> the abscissa value for the (x, y) data. </param>
    /// <param name="y"> the ordinate value for the (x, y) data. </param>
    /// <returns> the stress curve. </returns>
    public static IFatigueStressCurve Create(List<double> x, List<List<double>> y)
    {
        // Always uses the constructor defaults, a second-order polynomial fit with no spline.
        return new FatigueStressCurve(x, y); 
    }
}
