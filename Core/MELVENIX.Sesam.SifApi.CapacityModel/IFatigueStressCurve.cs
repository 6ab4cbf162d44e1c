using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// A stress curve along a line, evaluated at given positions.
    /// </summary>
    public interface IFatigueStressCurve
    {
        List<double[]> Compute(List<double> x);
    }
}
