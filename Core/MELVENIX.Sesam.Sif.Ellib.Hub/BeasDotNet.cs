using System;
using MELVENIX.Sesam.Sif.Ellib.Cpp;

namespace MELVENIX.Sesam.Sif.Ellib.Hub
{
    /// <summary>
    /// Internal forces of a 12-DOF beam element. Indices 0-5 are ux, uy, uz, rx, ry, rz at end 1,
    /// and 6-11 are the same at end 2.
    /// </summary>
    public static class BeasDotNet
    {
        /// <summary>
        /// Relative threshold, scaled by sqrt(area), below which shear-centre offsets are ignored
        /// in Bels31.
        /// </summary>
        private const double Delta = 1e-5;
        private static int NumberOfRows = 12;

        /// <summary>Attach Force Calculation</summary>
        /// <param name="section">Profile.</param>
        /// <param name="material">Material.</param>
        /// <param name="x">Global X-coordinate for the 2 end points of the element.</param>
        /// <param name="y">Global Y-coordinate for the 2 end points of the element.</param>
        /// <param name="z">Global Z-coordinate for the 2 end points of the element.</param>
        /// <param name="eccx">Eccentricity in X-axis. The eccentricity corrects the distance from
        /// the element nodes to the end point.</param>
        /// <param name="eccy">Eccentricity in Y-axis. The eccentricity corrects the distance from
        /// the element nodes to the end point.</param>
        /// <param name="eccz">Eccentricity in Z-axis. The eccentricity corrects the distance from
        /// the element nodes to the end point.</param>
        /// <param name="gunivecx">X-component of a unit vector, that point in from the
        /// first node in the end 1 of the element to the failing point on the flange.
        /// If the element starts X end of a flange, use the first filing point in
        /// row one. If not use the first filing point in row two.</param>
        /// <param name="gunivecy">Y-component of a Unit vector, that point in from the
        /// first node in the end 1 of the element to the failing point on the flange.
        /// If the element starts X end of a flange, use the first filing point in
        /// row one. If not use the first filing point in row two.</param>
        /// <param name="gunivecz">Z-component of a Unit vector, that point in from the
        /// first node in the end 1 of the element to the failing point on the flange.
        /// If the element starts X end of a flange, use the first filing point in
        /// row one. If not use the first filing point in row two.</param>
        /// <param name="displacements">Global displacements in component in global system.</param>
        /// <param name="pos">position for which internal forces are calculated.</param>
        /// <returns>
        /// this is the return value.list of 12 axial force components, which are calculated on
        /// ten different positions on the beam. First 6 components are the values of the
        /// first node, last 6 components are the values of the second node.
        /// </returns>
        public static double[] Beas32Hub(
          Section section,
          Material material,
          double[] x,
          double[] y,
          double[] z,
          double[] eccx,
          double[] eccy,
          double[] eccz,
          double[] gunivecx,
          double[] gunivecy,
          double[] gunivecz,
          double[] displacements,
          double[] pos)
        {
            // Eccentric end points are node coordinates plus offsets, padded to length 3 so that
            // slot 2 can hold the orientation point. x and ecc must have at most 3 entries.
            double[] x1 = AddEccentricitiesSetLength3(x, eccx);
            double[] y1 = AddEccentricitiesSetLength3(y, eccy);
            double[] z1 = AddEccentricitiesSetLength3(z, eccz);
            // Length is measured between the eccentric ends, not between the nodes.
            double length = GetLength(x1, y1, z1);
            // Slot 2 becomes a point one element length along gunivec from end 1; it fixes the
            // local xz plane. A gunivec parallel to the beam axis gives a degenerate frame.
            SetDummyPoint(x1, y1, z1, length, gunivecx, gunivecy, gunivecz);
            double[] transformation = Dcos80(x1, y1, z1);
            // The third point is turned to the principal axes, so direction cosines are built in
            // the principal frame of an unsymmetric section.
            var coordinatesAccountingUnsymmetricSection = BeasElementPropertySupplier.GetCoordinatesAccountingUnsymmetricSection(section, transformation, x1, y1, z1);
            double[] transformedElementProperties = BeasElementPropertySupplier.GetTransformedElementProperties(material, section);
            double[] transformedShearDistortions = BeasElementPropertySupplier.GetTransformedShearDistortions(section);
            double[] transformedShearCenter = BeasElementPropertySupplier.GetTransformedShearCenter(section);
            double[] directionCosines = Dcos30.ComputeDirectionCosines(coordinatesAccountingUnsymmetricSection.Item1,
              coordinatesAccountingUnsymmetricSection.Item2, coordinatesAccountingUnsymmetricSection.Item3);
            double[] ek = BeasDotNet.Bels31(length, transformedElementProperties, transformedShearDistortions, transformedShearCenter);
            // Turns the local stiffness into global axes using 3x3 blocks.
            double[] matrix = LinearAlgebra.MatrixMultiplyPreTransPostTriplets(BeasDotNet.NumberOfRows, ek, directionCosines);
            // Must come after the global transform because the offsets are in global components.
            BeasDotNet.EccentricityTransform(matrix, eccx, eccy, eccz);
            double[] vector = LinearAlgebra.MatrixVectorMultiply12OnlyUpperHalf(matrix, displacements);
            // Offset of end 1 from its node, put into local axes, for force recovery along the
            // beam.
            double[] pos1 = LinearAlgebra.MatrixVectorMultiply3(transformation, new double[3]
            {
        -eccx[0],
        -eccy[0],
        -eccz[0]
            });
            return BeasLocalForceAlongBeam.Elfo78Variant(section.ShearCenterY, section.ShearCenterZ, pos1, transformation, length, vector, pos);
        }

        /// <summary>
        /// Creates a 12x12 element stiffness matrix with Beasmethod. Local coordinate xl is same as element axis.
        /// </summary>
        /// <param name="length">length</param>
        /// <param name="elementProperties">
        /// 0 = Young's Modulus (E)<br />
        /// 1 = Shear Modulus (G),<br />
        /// 2 = Area (A),<br />
        /// 3 = Moment of Inertia z (IZ),<br />
        /// 4 = Moment of Inertia y (IY),<br />
        /// 5 = St Venant Torsion Constant (IX)
        /// </param>
        /// <param name="shearDistortions">
        /// position 0 = effective shear area in y (AY)
        /// position 1 = effective shear area in z (AZ)
        /// </param>
        /// <param name="shearCenter">
        /// Position 0 = y-distance from centroidal axis to shear center (sy)
        /// Position 1 = z-distance from centroidal axis to shear center (sz)
        /// </param>
        public static double[] Bels31(double length, double[] elementProperties, double[] shearDistortions, double[] shearCenter)
        {
            // Index 4 is read as iy and index 3 as iz, matching the documented order (3 = IZ, 4 =
            // IY).
            double young = elementProperties[0];
            double shear = elementProperties[1];
            double area = elementProperties[2];
            double iy = elementProperties[4];
            double iz = elementProperties[3];
            double ix = elementProperties[5];
            double shearAreaY = shearDistortions[0];
            double shearAreaZ = shearDistortions[1];
            double shearCenterY = shearCenter[0];
            double shearCenterZ = shearCenter[1];
            // Timoshenko shear parameters. phi = 12 E I / (G As L^2), where the shearDistortions
            // entries act as A/As. phi = 0 gives Euler-Bernoulli terms; for example phi = 0 makes
            // K(5,5) = 4 E Iy / L.
            double shearFactor = 12.0 * young / (area * shear * Math.Pow(length, 2.0));
            double phiY = shearFactor * shearAreaY * iz;
            double phiZ = shearFactor * shearAreaZ * iy;
            // Column-major 12x12 with 1-based Index. Only the upper triangle is filled and then
            // mirrored below.
            double[] matrix = new double[BeasDotNet.NumberOfRows * BeasDotNet.NumberOfRows];
            matrix[BeasDotNet.Index(1, 1)] = young * area / length;
            matrix[BeasDotNet.Index(2, 2)] = 12.0 * young * iz / (Math.Pow(length, 3.0) * (1.0 + phiY));
            matrix[BeasDotNet.Index(3, 3)] = 12.0 * young * iy / (Math.Pow(length, 3.0) * (1.0 + phiZ));
            matrix[BeasDotNet.Index(4, 4)] = shear * ix / length;
            // Sign convention: the coupling between uz and ry is negative, and between uy and rz
            // it is positive.
            matrix[BeasDotNet.Index(3, 5)] = -0.5 * length * matrix[BeasDotNet.Index(3, 3)];
            matrix[BeasDotNet.Index(2, 6)] = 0.5 * length * matrix[BeasDotNet.Index(2, 2)];
            matrix[BeasDotNet.Index(5, 5)] = young * iy * (4.0 + phiZ) / (length * (1.0 + phiZ));
            matrix[BeasDotNet.Index(6, 6)] = young * iz * (4.0 + phiY) / (length * (1.0 + phiY));
            matrix[BeasDotNet.Index(1, 7)] = -matrix[BeasDotNet.Index(1, 1)];
            matrix[BeasDotNet.Index(7, 7)] = matrix[BeasDotNet.Index(1, 1)];
            matrix[BeasDotNet.Index(2, 8)] = -matrix[BeasDotNet.Index(2, 2)];
            matrix[BeasDotNet.Index(6, 8)] = -matrix[BeasDotNet.Index(2, 6)];
            matrix[BeasDotNet.Index(8, 8)] = matrix[BeasDotNet.Index(2, 2)];
            matrix[BeasDotNet.Index(3, 9)] = -matrix[BeasDotNet.Index(3, 3)];
            matrix[BeasDotNet.Index(5, 9)] = -matrix[BeasDotNet.Index(3, 5)];
            matrix[BeasDotNet.Index(9, 9)] = matrix[BeasDotNet.Index(3, 3)];
            matrix[BeasDotNet.Index(4, 10)] = -matrix[BeasDotNet.Index(4, 4)];
            matrix[BeasDotNet.Index(10, 10)] = matrix[BeasDotNet.Index(4, 4)];
            matrix[BeasDotNet.Index(3, 11)] = matrix[BeasDotNet.Index(3, 5)];
            matrix[BeasDotNet.Index(5, 11)] = young * iy * (2.0 - phiZ) / (length * (1.0 + phiZ));
            matrix[BeasDotNet.Index(9, 11)] = -matrix[BeasDotNet.Index(3, 5)];
            matrix[BeasDotNet.Index(11, 11)] = matrix[BeasDotNet.Index(5, 5)];
            matrix[BeasDotNet.Index(2, 12)] = matrix[BeasDotNet.Index(2, 6)];
            matrix[BeasDotNet.Index(6, 12)] = young * iz * (2.0 - phiY) / (length * (1.0 + phiY));
            matrix[BeasDotNet.Index(8, 12)] = -matrix[BeasDotNet.Index(2, 6)];
            matrix[BeasDotNet.Index(12, 12)] = matrix[BeasDotNet.Index(6, 6)];
            // Copies the upper triangle into the lower one so that the matrix is symmetric before
            // the shear-centre step.
            for (int j = 2; j <= BeasDotNet.NumberOfRows; ++j)
            {
                for (int index = 1; index < j; ++index)
                {
                    matrix[BeasDotNet.Index(j, index)] = matrix[BeasDotNet.Index(index, j)];
                }
            }
            double eccentricitySum = Math.Abs(shearCenterY) + Math.Abs(shearCenterZ);
            if (Math.Abs(shearCenterY) > 0.0 || Math.Abs(shearCenterZ) > 0.0)
            {
                // Offsets smaller than Delta*sqrt(A) are ignored. For example, A = 0.01 gives a
                // threshold of 1e-6.
                if (BeasDotNet.Delta * Math.Sqrt(area) - eccentricitySum < 0.0)
                {
                    // Row pass and then column pass moves the torsion DOFs to the shear centre:
                    // rx' = rx - sz*uy + sy*uz. The order matters because the column pass reads
                    // rows already changed.
                    for (int index = 1; index <= 12; ++index)
                    {
                        matrix[BeasDotNet.Index(4, index)] = matrix[BeasDotNet.Index(4, index)] - shearCenterZ * matrix[BeasDotNet.Index(2, index)] + shearCenterY * matrix[BeasDotNet.Index(3, index)];
                        matrix[BeasDotNet.Index(10, index)] = matrix[BeasDotNet.Index(10, index)] - shearCenterZ * matrix[BeasDotNet.Index(8, index)] + shearCenterY * matrix[BeasDotNet.Index(9, index)];
                    }
                    for (int index = 1; index <= 12; ++index)
                    {
                        matrix[BeasDotNet.Index(index, 4)] = matrix[BeasDotNet.Index(index, 4)] - matrix[BeasDotNet.Index(index, 2)] * shearCenterZ + matrix[BeasDotNet.Index(index, 3)] * shearCenterY;
                        matrix[BeasDotNet.Index(index, 10)] = matrix[BeasDotNet.Index(index, 10)] - matrix[BeasDotNet.Index(index, 8)] * shearCenterZ + matrix[BeasDotNet.Index(index, 9)] * shearCenterY;
                    }
                }
            }
            return matrix;
        }
        /// <summary>
        /// Computes the decsion cosines needed for the stiffness matrix
        /// Dcos80
        /// </summary>
        /// <param name="x">x coordinates</param>
        /// <param name="y">y coordinates</param>
        /// <param name="z">z coordinates</param>
        /// <returns>The decisive cosine</returns>
        public static double[] Dcos80(double[] x, double[] y, double[] z)
        {
            var point1 = new double[]
            {
        x[0],
        y[0],
        z[0]
            };
            var point2 = new double[]
            {
        x[1],
        y[1],
        z[1]
            };
            var point3 = new double[]
            {
        x[2],
        y[2],
        z[2]
            };
            double[] vectorFromP11P12 = LinearAlgebra.GetPointingVector(point1, point2);
            LinearAlgebra.Normalize(vectorFromP11P12);
            double[] vectorFromP21P22 = LinearAlgebra.GetPointingVector(point1, point3);
            LinearAlgebra.Normalize(vectorFromP21P22);
            // The order of the cross product sets the sign of y'; reversing it flips both y' and
            // z'.
            double[] vector3 = LinearAlgebra.CrossProduct(vectorFromP21P22, vectorFromP11P12);
            LinearAlgebra.Normalize(vector3);
            double[] vector2 = LinearAlgebra.CrossProduct(vectorFromP11P12, vector3);
            return new double[9]
            {
        vectorFromP11P12[0],
        vector3[0],
        vector2[0],
        vectorFromP11P12[1],
        vector3[1],
        vector2[1],
        vectorFromP11P12[2],
        vector3[2],
        vector2[2]
            };
        }
        /// <summary>
        /// EccentricityTransform
        /// </summary>
        private static void EccentricityTransform(double[] ek, double[] eccx, double[] eccy, double[] eccz)
        {
            for (int end = 0; end < 2; ++end)
            {
                int ux = end * 6;
                int uy = ux + 1;
                int uz = ux + 2;
                int rx = ux + 3;
                int ry = ux + 4;
                int rz = ux + 5;
                for (int column = 0; column < BeasDotNet.NumberOfRows; ++column)
                {
                    ek[BeasDotNet.Index0(rx, column)] = ek[BeasDotNet.Index0(rx, column)] + ek[BeasDotNet.Index0(uz, column)] * eccy[end] - ek[BeasDotNet.Index0(uy, column)] * eccz[end];
                    ek[BeasDotNet.Index0(ry, column)] = ek[BeasDotNet.Index0(ry, column)] + ek[BeasDotNet.Index0(ux, column)] * eccz[end] - ek[BeasDotNet.Index0(uz, column)] * eccx[end];
                    ek[BeasDotNet.Index0(rz, column)] = ek[BeasDotNet.Index0(rz, column)] + ek[BeasDotNet.Index0(uy, column)] * eccx[end] - ek[BeasDotNet.Index0(ux, column)] * eccy[end];
                }
            }
            for (int end = 0; end < 2; ++end)
            {
                int ux = end * 6;
                int uy = ux + 1;
                int uz = ux + 2;
                int rx = ux + 3;
                int ry = ux + 4;
                int rz = ux + 5;
                for (int row = 0; row < BeasDotNet.NumberOfRows; ++row)
                {
                    ek[BeasDotNet.Index0(row, rx)] = ek[BeasDotNet.Index0(row, rx)] + ek[BeasDotNet.Index0(row, uz)] * eccy[end] - ek[BeasDotNet.Index0(row, uy)] * eccz[end];
                    ek[BeasDotNet.Index0(row, ry)] = ek[BeasDotNet.Index0(row, ry)] + ek[BeasDotNet.Index0(row, ux)] * eccz[end] - ek[BeasDotNet.Index0(row, uz)] * eccx[end];
                    ek[BeasDotNet.Index0(row, rz)] = ek[BeasDotNet.Index0(row, rz)] + ek[BeasDotNet.Index0(row, uy)] * eccx[end] - ek[BeasDotNet.Index0(row, ux)] * eccy[end];
                }
            }
        }

        private static int Index(int i, int j)
        {
            // 1-based (i, j) into column-major storage; for example, (1,1) gives 0 and (2,1) gives
            // 1.
            return i + BeasDotNet.NumberOfRows * (j - 1) - 1;
        }

        private static int Index0(int i, int j)
        {
            // 0-based counterpart of Index.
            return i + BeasDotNet.NumberOfRows * j;
        }

        /// <summary>
        /// Uses only points 0 and 1.
        /// </summary>
        private static double GetLength(double[] x, double[] y, double[] z)
        {
            return Math.Sqrt((x[1] - x[0]) * (x[1] - x[0]) + (y[1] - y[0]) * (y[1] - y[0]) + (z[1] - z[0]) * (z[1] - z[0]));
        }

        private static void SetDummyPoint(
          double[] x,
          double[] y,
          double[] z,
          double length,
          double[] gx,
          double[] gy,
          double[] gz)
        {
            // gx, gy and gz are taken as unit vectors, so the point lies at a distance of length
            // from end 1.
            x[2] = x[0] + gx[0] * length;
            y[2] = y[0] + gy[0] * length;
            z[2] = z[0] + gz[0] * length;
        }

        /// <summary>
        /// The result always has length 3. Entries past a.Length stay 0, and b must be at least as
        /// long as a.
        /// </summary>
        private static double[] AddEccentricitiesSetLength3(double[] a, double[] b)
        {
            var sum = new double[3];
            for (int index = 0; index < a.Length; ++index)
            {
                sum[index] = a[index] + b[index];
            }

            return sum;
        }
    }
}
