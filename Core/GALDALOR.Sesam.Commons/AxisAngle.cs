/*
 * An immutable rotation given as an axis and an angle, which ToRotationMatrix turns into a 3x3
 * matrix by the axis-angle formula quoted below.
 */
namespace GALDALOR.Sesam.Commons
{
    using System;
    using OBBEBEX.One.Geometry;

    public struct AxisAngle
    {
        public AxisAngle(Vector3D axis, double angle)
        {
            this.Axis = axis;
            this.Angle = angle;
        }

        public double Angle { get; }

        public Vector3D Axis { get; }

        public Matrix3D ToRotationMatrix()
        {
            /* see http://en.wikipedia.org/wiki/Rotation_matrix#Axis_and_angle 
             * RotationMatrix    [t*x^2 + c    t*x*y - z*s  t*x*z + y*s ]
             *                   [t*x*y + z*s  t*y^2 + c    t*y*z - x*s ]
             *                   [t*x*z - y*s  t*y*z + x*s  t*z^2 + c   ]
             * where
             * c = cos(angle)
             * s = sin(angle)
             * t = 1 - c
             * 
             * [x,y,z] = unit(axis)
            */

            Vector3D axis = this.Axis;

            // Dividing by the magnitude makes any nonzero axis length give the same matrix. A zero
            // axis divides 0 by 0 and yields NaN entries.
            double magnitude = axis.Magnitude;
            double x = axis.X / magnitude;
            double y = axis.Y / magnitude;
            double z = axis.Z / magnitude;
            // The angle is in radians because Math.Cos and Math.Sin take radians.
            double c = Math.Cos(this.Angle);
            double s = Math.Sin(this.Angle);
            double t = 1 - c;

            // Entries go row by row as in the formula, followed by three zeros. For example, axis
            // (0,0,2) with angle π/2 gives x=0, y=0, z=1, c=0, s=1 and t=1, so the rows are [0 -1
            // 0], [1 0 0] and [0 0 1].
            return new Matrix3D(
                       t * x * x + c,
                       t * x * y - z * s,
                       t * x * z + y * s,
                       t * x * y + z * s,
                       t * y * y + c,
                       t * y * z - x * s,
                       t * x * z - y * s,
                       t * y * z + x * s,
                       t * z * z + c,
                       0.0,
                       0.0,
                       0.0);            
        }            
    }
}
