using System;
using System.Globalization;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    public partial class WeldNormalLineComputer : IWeldNormalLineComputer
    {
        /// <summary>
        /// Used by the member that this partial class defines elsewhere.
        /// </summary>
        private const double Tolerance = 0.0001;

        /// <summary>
        ///     Activates the coordinate transformation of the direction vector of the weld normal line
        ///     from global Cartesian coordinates to the element tangent plane coordinates.
        /// </summary>
        /// <param name="weldNormalLineDirection">Global Cartesian coordinates of a point the weld normal line.</param>
        /// <param name="rdpointsTransformationMatrix">
        ///     the transformation matrix from global cartesian coordinates to the element
        ///     tangent of the rdpoints.
        /// </param>
        /// <returns>Coordinates of the points in the plane of the weld normal line.</returns>
        public double[] TransformToTangentPlane(double[] weldNormalLineDirection, double[] rdpointsTransformationMatrix)
        {
            return PointAlgorithms.TransformPoint( weldNormalLineDirection, rdpointsTransformationMatrix );
        }
        public void TransformToTangentPlane( double[] weldNormalLineDirection, double[] rdpointsTransformationMatrix, double[] result )
        {
            PointAlgorithms.TransformPoint( weldNormalLineDirection, rdpointsTransformationMatrix, result );
        }

        public int FindMaximalPrincipalStressAxis(CoreDefinitions.SesamFatigueSectorMethod method,
            double angle,
            double[] transformedWeldNormalLineDirection,
            double[] principalStressDirections,
            int numberOfPrincipalStressDirections,
            double[] principalStresses)
        {
            // Only the basic and non-uniform sector methods are handled. Other methods throw.
            switch ( method )
            {
                case CoreDefinitions.SesamFatigueSectorMethod.SESAM_FATIGUE_BASIC_SECTORS:
                case CoreDefinitions.SesamFatigueSectorMethod.SESAM_FATIGUE_NON_UNIFORM_SECTORS:
                    // Only 2 or 3 principal directions are accepted. Any other count throws.
                    switch ( numberOfPrincipalStressDirections )
                    {
                        case 2:
                            return FindMaximalPrincipalStressAxis_Internal( method, angle, transformedWeldNormalLineDirection, principalStressDirections,
                                numberOfPrincipalStressDirections, principalStresses );
                        case 3:
                            return FindMaximalPrincipalStressAxis_Internal( method, angle, transformedWeldNormalLineDirection, principalStressDirections,
                                numberOfPrincipalStressDirections, principalStresses );
                        default:
                            throw new ApplicationException( "WeldNormalLineComputer.FindMaximalPrincipalStressAxis - Illegal vector dimension: " +
                                                            numberOfPrincipalStressDirections.ToString(CultureInfo.InvariantCulture) );
                    }
                default:
                    throw new ApplicationException( "WeldNormalLineComputer.FindMaximalPrincipalStressAxis - Illegal sector method: " + ( (int)method ).ToString(CultureInfo.InvariantCulture) );
            }
        }
    }
}
