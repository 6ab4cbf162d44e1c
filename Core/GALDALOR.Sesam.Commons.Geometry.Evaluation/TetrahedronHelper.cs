/*
 * Computes mass properties of a tetrahedron given by four corner points, treating it as a solid of
 * unit density. Volume is the shared building block: each inertia method multiplies 6·Volume, the
 * determinant of the edge vectors, by a polynomial in the raw vertex coordinates. The moments are
 * therefore taken about the coordinate axes through the origin, not through the centroid. Because
 * that volume is signed, vertex order sets the sign of every result.
 */
using OBBEBEX.One.Geometry;

namespace GALDALOR.Sesam.Commons.Geometry.Evaluation
{
    public class TetrahedronHelper
    {
        /// <summary>
        /// Averages the four vertices, which also gives the centroid of the solid tetrahedron.
        /// </summary>
        public static Point3D Midpoint(Point3D p1, Point3D p2, Point3D p3, Point3D p4)
        {
            return new Point3D((p1.X + p2.X + p3.X + p4.X) / 4.0, (p1.Y + p2.Y + p3.Y + p4.Y) / 4.0,
                (p1.Z + p2.Z + p3.Z + p4.Z) / 4.0);
        }

        /// <summary>
        /// Takes the triple product of the three edges from p4, divided by 6. Example: p1=(1,0,0),
        /// p2=(0,1,0), p3=(0,0,1) and p4 at the origin give 1·1/6 = 1/6. Swapping any two points
        /// gives -1/6, and coplanar points give 0.
        /// </summary>
        public static double Volume(Point3D p1, Point3D p2, Point3D p3, Point3D p4)
        {
            var a1 = p1 - p4;
            var a2 = p2 - p4;
            var a3 = p3 - p4;

            return Vector3D.DotProduct(a1, Vector3D.CrossProduct(a2, a3)) / 6.0;
        }


        /// <summary>
        /// Integrates y²+z² over the solid, using the sum of all squares and pairwise products of
        /// the four y values, plus the same for z.
        /// </summary>
        public static double Ixx(Point3D p1, Point3D p2, Point3D p3, Point3D p4)
        {
            double x1 = p1.X;
            double x2 = p2.X;
            double x3 = p3.X;
            double x4 = p4.X;
            double y1 = p1.Y;
            double y2 = p2.Y;
            double y3 = p3.Y;
            double y4 = p4.Y;
            double z1 = p1.Z;
            double z2 = p2.Z;
            double z3 = p3.Z;
            double z4 = p4.Z;

            // 6·Volume is the determinant of the map from the unit tetrahedron, and each quadratic
            // monomial integrates to that determinant/60 times this symmetric sum. For the unit
            // tetrahedron from the Volume example, the y sum and the z sum are each 1, so the
            // result is 1·2/60 = 1/30.
            return (6.0 * Volume(p1, p2, p3, p4) *
                    (y1 * y1 + y1 * y2 + y2 * y2 + y1 * y3 + y2 * y3 + y3 * y3 + y1 * y4 + y2 * y4 + y3 * y4 +
                     y4 * y4 + z1 * z1 + z1 * z2 + z2 * z2 + z1 * z3 + z2 * z3 + z3 * z3 + z1 * z4 + z2 * z4 +
                     z3 * z4 + z4 * z4)) / 60.0;
        }


        /// <summary>
        /// Same scheme as Ixx, with the x and z sums about the y axis.
        /// </summary>
        public static double Iyy(Point3D p1, Point3D p2, Point3D p3, Point3D p4)
        {
            double x1 = p1.X;
            double x2 = p2.X;
            double x3 = p3.X;
            double x4 = p4.X;

            double z1 = p1.Z;
            double z2 = p2.Z;
            double z3 = p3.Z;
            double z4 = p4.Z;

            return (6.0 * Volume(p1, p2, p3, p4) *
                    (x1 * x1 + x1 * x2 + x2 * x2 + x1 * x3 + x2 * x3 + x3 * x3 + x1 * x4 + x2 * x4 + x3 * x4 +
                     x4 * x4 + z1 * z1 + z1 * z2 + z2 * z2 + z1 * z3 + z2 * z3 + z3 * z3 + z1 * z4 + z2 * z4 +
                     z3 * z4 + z4 * z4)) / 60.0;
        }


        /// <summary>
        /// Same scheme as Ixx, with the x and y sums about the z axis.
        /// </summary>
        public static double Izz(Point3D p1, Point3D p2, Point3D p3, Point3D p4)
        {
            double x1 = p1.X;
            double x2 = p2.X;
            double x3 = p3.X;
            double x4 = p4.X;

            double y1 = p1.Y;
            double y2 = p2.Y;
            double y3 = p3.Y;
            double y4 = p4.Y;

            return (6.0 * Volume(p1, p2, p3, p4) *
                    (x1 * x1 + x1 * x2 + x2 * x2 + x1 * x3 + x2 * x3 + x3 * x3 + x1 * x4 + x2 * x4 + x3 * x4 +
                     x4 * x4 + y1 * y1 + y1 * y2 + y2 * y2 + y1 * y3 + y2 * y3 + y3 * y3 + y1 * y4 + y2 * y4 +
                     y3 * y4 + y4 * y4)) / 60.0;
        }


        /// <summary>
        /// Returns the negated integral of x·y, the sign used for off-diagonal entries of an
        /// inertia tensor.
        /// </summary>
        public static double Ixy(Point3D p1, Point3D p2, Point3D p3, Point3D p4)
        {
            double x1 = p1.X;
            double x2 = p2.X;
            double x3 = p3.X;
            double x4 = p4.X;

            double y1 = p1.Y;
            double y2 = p2.Y;
            double y3 = p3.Y;
            double y4 = p4.Y;

            double z1 = p1.Z;
            double z2 = p2.Z;
            double z3 = p3.Z;
            double z4 = p4.Z;


            // Terms with matching vertex indices are doubled and the total is divided by 120. For
            // the unit tetrahedron only x1·y2 is nonzero, so the result is -1·1/120 = -1/120.
            return -6.0 * Volume(p1, p2, p3, p4) *
                   (2.0 * x1 * y1 + x2 * y1 + x3 * y1 + x4 * y1 + x1 * y2 + 2.0 * x2 * y2 + x3 * y2 + x4 * y2 + x1 * y3 +
                    x2 * y3 + 2.0 * x3 * y3 + x4 * y3 + x1 * y4 + x2 * y4 + x3 * y4 + 2.0 * x4 * y4) / 120.0;
        }


        public static double Ixz(Point3D p1, Point3D p2, Point3D p3, Point3D p4)
        {
            double x1 = p1.X;
            double x2 = p2.X;
            double x3 = p3.X;
            double x4 = p4.X;

            double y1 = p1.Y;
            double y2 = p2.Y;
            double y3 = p3.Y;
            double y4 = p4.Y;

            double z1 = p1.Z;
            double z2 = p2.Z;
            double z3 = p3.Z;
            double z4 = p4.Z;

            return -6.0 * Volume(p1, p2, p3, p4) *
                   (2.0 * x1 * z1 + x2 * z1 + x3 * z1 + x4 * z1 + x1 * z2 + 2.0 * x2 * z2 + x3 * z2 + x4 * z2 + x1 * z3 +
                    x2 * z3 + 2.0 * x3 * z3 + x4 * z3 + x1 * z4 + x2 * z4 + x3 * z4 + 2.0 * x4 * z4) / 120.0;
        }

        /// <summary>
        /// Same pattern as Ixy with y and z, so the six methods together fill the symmetric tensor
        /// about the origin.
        /// </summary>
        public static double Iyz(Point3D p1, Point3D p2, Point3D p3, Point3D p4)
        {
            double x1 = p1.X;
            double x2 = p2.X;
            double x3 = p3.X;
            double x4 = p4.X;

            double y1 = p1.Y;
            double y2 = p2.Y;
            double y3 = p3.Y;
            double y4 = p4.Y;

            double z1 = p1.Z;
            double z2 = p2.Z;
            double z3 = p3.Z;
            double z4 = p4.Z;

            return -6.0 * Volume(p1, p2, p3, p4) *
                   (2.0 * y1 * z1 + y2 * z1 + y3 * z1 + y4 * z1 + y1 * z2 + 2.0 * y2 * z2 + y3 * z2 + y4 * z2 + y1 * z3 +
                    y2 * z3 + 2.0 * y3 * z3 + y4 * z3 + y1 * z4 + y2 * z4 + y3 * z4 + 2.0 * y4 * z4) / 120.0;
        }
    }
}
