using System;
using System.Linq;

namespace MELVENIX.Sesam.Sif.FiniteElement
{
    /// <summary>
    /// Provides a function that returns the stiffness matrix
    /// </summary>
    public class Truss3D
    {
        const int NumberOfRows = 6;

        /// <summary>
        /// Returns the stiffness matrix, ufactored zero-based version perspective
        /// </summary>
        /// <param name="coor1"></param>
        /// <param name="coor2"></param>
        /// <param name="sectionData"></param>
        /// <param name="materialData"></param>
        /// <returns></returns>
        public double[] BuildStiffness(double[] coor1, double[] coor2, double[] sectionData, double[] materialData)
        {
            var E = materialData[1];
            var A = sectionData[2];

            var dx = coor2[0] - coor1[0];
            var dy = coor2[1] - coor1[1];
            var dz = coor2[2] - coor1[2];

            var length = Math.Sqrt(Math.Pow(dx, 2) + Math.Pow(dy, 2) + Math.Pow(dz, 2));
            // Dividing by length cubed folds the direction cosines in, since EA/L times
            // (dx/L)(dy/L) equals EA·dx·dy/L³. Coincident end points give length zero, so every
            // term becomes infinite or NaN rather than throwing.
            var factor = E * A / Math.Pow(length, 3);

            var k = new double[36];

            //1st row
            k[Index(1, 1)] = factor * dx * dx;
            k[Index(1, 2)] = factor * dx * dy;
            k[Index(1, 3)] = factor * dx * dz;
            // The second node's block is the negative of the first, so each row sums to zero and a
            // rigid translation produces no force.
            k[Index(1, 4)] = -k[Index(1, 1)];
            k[Index(1, 5)] = -k[Index(1, 2)];
            k[Index(1, 6)] = -k[Index(1, 3)];

            //2nd row
            k[Index(2, 2)] = factor * dy * dy;
            k[Index(2, 3)] = factor * dy * dz;
            k[Index(2, 4)] = -k[Index(1, 2)];
            k[Index(2, 5)] = -k[Index(2, 2)];
            k[Index(2, 6)] = -k[Index(2, 3)];

            //3rd row
            k[Index(3, 3)] = factor * dz * dz;
            k[Index(3, 4)] = -k[Index(1, 3)];
            k[Index(3, 5)] = -k[Index(2, 3)];
            k[Index(3, 6)] = -k[Index(3, 3)];

            //4th row
            k[Index(4, 4)] = k[Index(1, 1)];
            k[Index(4, 5)] = k[Index(1, 2)];
            k[Index(4, 6)] = k[Index(1, 3)];

            //5th row
            k[Index(5, 5)] = k[Index(2, 2)];
            k[Index(5, 6)] = k[Index(2, 3)];

            //6th row
            k[Index(6, 6)] = k[Index(3, 3)];

            // Only the upper triangle was set above; this mirrors it so the matrix is symmetric.
            for (int i = 1; i <= NumberOfRows; ++i)
            {
                for (int j = i + 1; j <= NumberOfRows; ++j)
                {
                    k[Index(j, i)] = k[Index(i, j)];
                }
            }

            return k;
        }

        /// <summary>
        /// Maps one-based row i and column j to a column-major offset, e.g. (1,1)=0, (2,1)=1,
        /// (1,2)=6. Because the matrix is symmetric, row-major callers read the same values.
        /// </summary>
        private static int Index(int i, int j)
        {
            //CodeQual - Because converted from other languages where indices are zero-based.
            return i + (NumberOfRows * (j - 1)) - 1;
        }
    }
}
