/*
 * Vector geometry for beam elements: angle conversion, rotation of a vector about a coordinate
 * axis, and a 3x3 local-to-global rotation matrix built from a beam's end nodes and a z-axis
 * direction. The matrix stores the local X, Y and Z unit axes as columns in its upper-left block,
 * and MultiplyMatrixWithVector applies that block to map local components to global ones.
 */
using System;
using OBBEBEX.One.Geometry;

namespace  MELVENIX.Sesam.Wind.Helpers.Math
{
    public static class Transformation
    {
        public static double DegreesToRadians(double degree)
        {
            const double rad = System.Math.PI / 180;
            // E.g. 180 degrees gives π.
            return rad * degree;
        }

        public static Vector3D RotatePointAroundX(Vector3D vector, double radians)
        {
            var axisX = new Vector3D(1, 0, 0);
            
            return RotateVector(vector, axisX, radians);
        }

        public static Vector3D RotatePointAroundY(Vector3D vector, double radians)
        {
            var axisY = new Vector3D(0, 1, 0);
            
            return RotateVector(vector, axisY, radians);
        }

        public static Vector3D RotatePointAroundZ(Vector3D vector, double radians)
        {
            var axisZ = new Vector3D(0, 0, 1);
            
            return RotateVector(vector, axisZ, radians);
        }

        /// <summary>
        /// Computes v + sin(angle)(v×a) + (1 − cos(angle))((v×a)×a), which is a rotation only when
        /// the axis has unit length. For v = (1,0,0), a = Z and angle π/2: v×a = (0,−1,0), the last
        /// term is (−1,0,0), and the result is (0,−1,0). A positive angle therefore turns X toward
        /// −Y, clockwise as seen from +Z.
        /// </summary>
        private static Vector3D RotateVector(Vector3D vector, Vector3D axis, double angle)
        {
            // https://www.euclideanspace.com/maths/algebra/vectors/rotations/index.htm
            var firstVectorOnPlaneOfRotation = Vector3D.CrossProduct(vector, axis);
            var secondVecatorOnPlaneOfRotation = Vector3D.CrossProduct(firstVectorOnPlaneOfRotation, axis);
            return vector + (float) System.Math.Sin(angle) * firstVectorOnPlaneOfRotation + (float) (1 - System.Math.Cos(angle)) * secondVecatorOnPlaneOfRotation;
        }

        public static Matrix3D CreateRotationMatrixFromStartAndEndNodeAndTzornt(Point3D startNode, Point3D endNode, Vector3D directionCosinesZAxis, out Vector3D normalizedXVector, out Vector3D normalizedYVector, out Vector3D normalizedZVector)
        {
            // https://en.wikipedia.org/wiki/Rotation_matrix#In_three_dimensions
            // DianaFEA - Beam Theory - Local Beam Coordinate System https://dianafea.com/manuals/d944/Diamenu/Beam_theory.html
            // NB! NB! NB! must order columns by X, Y and Z!!!
            // NB! NB! NB! Note that the z-axis will be normalized without getting any notice!

            normalizedXVector = GetLocalXCoordinateVector(startNode, endNode);
            normalizedZVector = directionCosinesZAxis;
            normalizedZVector = normalizedZVector.Normalized();
            // Y is derived from X and Z, so the matrix is orthonormal only when Z is perpendicular
            // to the beam axis.
            normalizedYVector = GivenTheXAndTheZAxisWeWantToGetTheYAxisPlease(normalizedXVector, normalizedZVector);
            // The fourth row and column, including M44, are zero, so only the upper 3x3 block is
            // meaningful.
            var transformationMatrix = new Matrix3D(normalizedXVector.X, normalizedYVector.X, normalizedZVector.X, 0, 
                                                    normalizedXVector.Y, normalizedYVector.Y, normalizedZVector.Y, 0, 
                                                    normalizedXVector.Z, normalizedYVector.Z, normalizedZVector.Z, 0, 
                                                    0, 0, 0, 0);
            return transformationMatrix;
        }

        public static Vector3D GivenTheXAndTheZAxisWeWantToGetTheYAxisPlease (Vector3D normalizedXVector, Vector3D normalizedZVector)
        {
            // −(X×Z) equals Z×X, which makes the axes right-handed: with Z perpendicular to X, X×Y
            // returns Z.
            return (-Vector3D.CrossProduct(normalizedXVector, normalizedZVector)).Normalized();
        }

        public static Vector3D GetLocalXCoordinateVector(Point3D startNode, Point3D endNode)
        {
            return (endNode - startNode).Normalized();
        }

        public static Vector3D MultiplyMatrixWithVector(Matrix3D m, Vector3D v)
        {
            // Multiplies rows by the vector on the upper 3x3 block; with the matrix built above, v
            // = (1,0,0) returns the local X axis in global coordinates.
            double x = m.M11 * v.X + m.M12 * v.Y + m.M13 * v.Z;
            double y = m.M21 * v.X + m.M22 * v.Y + m.M23 * v.Z;
            double z = m.M31 * v.X + m.M32 * v.Y + m.M33 * v.Z;
            return new Vector3D(x, y, z);
        }
    }
}
