/*
 * Describes a weld normal line by its sector method, name, angle and direction. Stress axis work
 * is handed to a computer from WeldNormalLineComputerFactory. The first constructor fixes basic
 * sectors and normalizes a given direction. The second takes a method and exactly two points. Both
 * accept angles from 0 to 45 degrees and store them in radians. TransformToTangentPlane writes the
 * transformed direction into an array the caller supplies. FindMaximalPrincipalStressAxis adds the
 * stored method and angle. Transformation builds a rotation about the z axis from the in-plane
 * part of the transformed direction.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    public class WeldNormalLine : IWeldNormalLine, IWeldNormalLineTransformation
    {
        private readonly IWeldNormalLineComputer _weldNormalLineComputer;

        public WeldNormalLine(string name,
            double degAngle,
            double[] direction)
        {
            Method = CoreDefinitions.SesamFatigueSectorMethod.SESAM_FATIGUE_BASIC_SECTORS;
            Name = name;
            // Both ends are allowed, so 0 and 45 pass.
            if ( degAngle < 0 || degAngle > 45 ) throw new ApplicationException( "WeldNormalLine.WeldNormalLine - The angle must be greater or equal to zero degrees, and less than or equal to 45 degrees." );
            // Atan(1) is π/4, so this converts degrees to radians. For example, 45 gives π/4 and
            // 22.5 gives π/8.
            Angle = degAngle / 45 * Math.Atan( 1.0 );
            Direction = MatVecOps.Normalize( direction );
            _weldNormalLineComputer = WeldNormalLineComputerFactory.Create( );
        }

        public WeldNormalLine(CoreDefinitions.SesamFatigueSectorMethod method,
            string name,
            double degAngle,
            List<Point> points)
        {
            Method = method;
            Name = name;
            if ( degAngle < 0 || degAngle > 45 ) throw new ApplicationException( "WeldNormalLine.WeldNormalLine - The angle must be greater or equal to zero degrees, and less than or equal to 45 degrees." );
            Angle = degAngle / 45 * Math.Atan( 1.0 );
            // Any point count other than two throws, and the message includes the count.
            if ( points.Count == 2 ) Direction = PointAlgorithms.ScalePointVector( points[ 0 ], points[ 1 ] );
            else
                throw new ApplicationException(
                    "WeldNormalLine.WeldNormalLine - two points are needed in order to define the weld normal line. Number of points given = " + points.Count.ToString( CultureInfo.InvariantCulture ) );
            _weldNormalLineComputer = WeldNormalLineComputerFactory.Create( );
        }
        public CoreDefinitions.SesamFatigueSectorMethod Method { get; }
        public string Name { get; }
        public double Angle { get; }
        public double[] Direction { get; }

        public void TransformToTangentPlane( double[] rdpointsTransformationMatrix, double[] weldNormalLineTransformed )
        {
            _weldNormalLineComputer.TransformToTangentPlane( Direction, rdpointsTransformationMatrix, weldNormalLineTransformed );
        }

        public int FindMaximalPrincipalStressAxis(int numberOfPrincipalStressDirections,
            double[] principalStressDirections,
            double[] weldNormalLineTransformed,
            double[] principalStresses)
        {
            // The computer takes its arguments in a different order: the transformed direction
            // comes before the principal directions, and the count comes after them.
            return _weldNormalLineComputer.FindMaximalPrincipalStressAxis( Method, Angle, weldNormalLineTransformed,
                principalStressDirections,
                numberOfPrincipalStressDirections, principalStresses );
        }

        public TransformationMatrix Transformation( double[] rdpointsTransformationMatrix, double[] weldNormalLineInElementPlane )
        {
            // This overwrites the caller's array with the transformed direction before the matrix
            // is built from it.
            TransformToTangentPlane( rdpointsTransformationMatrix, weldNormalLineInElementPlane );
            // Only the x and y parts count, so any z part left after the transform is dropped from
            // the unit direction.
            var norm = Math.Sqrt( Math.Pow( weldNormalLineInElementPlane[ 0 ], 2.0 ) + Math.Pow( weldNormalLineInElementPlane[ 1 ], 2.0 ) );
            var weldNormalLineUnitDirectionInTangentPlane = new double[ ]
            {
                weldNormalLineInElementPlane[ 0 ] / norm, weldNormalLineInElementPlane[ 1 ] / norm, 0.0
            };
            // The values, in the order written, form [c −s 0; s c 0; 0 0 1] with (c, s) the unit
            // in-plane direction. This is a rotation about z. For example, (0, 1) gives [0 −1 0; 1
            // 0 0; 0 0 1].
            var transformationPoints = new double[ ]
            {
                weldNormalLineUnitDirectionInTangentPlane[ 0 ], -weldNormalLineUnitDirectionInTangentPlane[ 1 ], 0.0,
                weldNormalLineUnitDirectionInTangentPlane[ 1 ], weldNormalLineUnitDirectionInTangentPlane[ 0 ], 0.0,
                0.0, 0.0, 1.0
            };
            return new TransformationMatrix( -1, transformationPoints, true );
        }
    }
}
