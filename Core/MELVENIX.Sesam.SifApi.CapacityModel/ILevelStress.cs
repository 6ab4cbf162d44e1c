/*
 * Gathers stress arrays at one level of a hot-spot patch, either real or as real and imaginary
 * parts, and averages them; the overloads with order pass their arrays in explicitly instead of
 * using what AccumulateStress gathered.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Averages the stresses collected at one level of a hot-spot patch.
    /// </summary>
    public interface ILevelStress
    {
        void AccumulateStress(double[] realStress);
        void AccumulateComplexStress(double[] realStress, double[] imagStress);
        double[] AverageStress();
        (double[], double[]) AverageComplexStress();
        void AccumulateStressToFirstList(int order, double[] firstList, double[] secndList);
        double[] AverageStress(int order, int numberOfStressResults, double[] list);
    }
}
