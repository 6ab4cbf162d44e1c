using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Interpolates the stresses collected on both sides of a point of a hot-spot patch.
    /// </summary>
    public interface ILevelStressInterpolated
    {
        void AccumulateStress(double[] realStress, double length, bool isLeft);
        void AccumulateComplexStress(double[] realStress, double[] imagStress, double length, bool isLeft);
        double[] Interpolate();
        (double[], double[]) InterpolateComplexStress();
    }
}
