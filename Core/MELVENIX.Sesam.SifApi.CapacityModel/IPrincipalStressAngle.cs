using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Accumulates principal stress directions over a stress history and gives their angle statistics.
    /// </summary>
    public interface IPrincipalStressAngle
    {
        /// <summary>Whether a direction vector is taken in the plane or in space.</summary>
        enum VectorDimension
        {
            VectorDimension2D,
            VectorDimension3D,
            Two = VectorDimension2D
        }

        double Angle { get; }
        double AngleMin { get; }
        double AngleMax { get; }
        int NumberOfAnglesAccumulated { get; }
        double AngleDegrees { get; }
        double AngleDegreesMin { get; }
        double AngleDegreesMax { get; }
        double AngleAccumulated { get; }
        void Accumulate(double[] direction, IPrincipalStressAngle.VectorDimension dim2D);
        List<double[]> AllAnglesAndDirections { get; }
        bool CheckIgnoreCriterion(double[] direction);
        bool CheckIgnoreCriterion3D(double[] direction);
        double GetMidpointAngleOfMaxCountBucket();
        double ComputeWeightedAverageAngle();
        double ComputePercentageAroundMaxCountBucket();
    }
}
