using System;
using System.Linq;

namespace MELVENIX.Sesam.RecTool.Core
{
    /// <summary>
    /// Provides linear algebra utilities for working with vectors, matrices, and coordinate transformations, specifically
    /// suited for 3D rigid body and rotational calculations.
    /// </summary>
    /// <remarks>The LinearAlgebra class includes methods for common operations such as matrix-vector
    /// multiplication, cross products, and construction of transformation matrices using Tait-Bryan angles. It is
    /// designed for use cases in 3D geometry, simulation, and engineering scenarios where operations on 4x4 and 3x3
    /// matrices, as well as 3-element vectors, are required. All matrix and vector indices follow zero-based indexing
    /// conventions.</remarks>
    public static class LinearAlgebra
    {

        /// <summary>
        /// The 3x3 identity matrix.
        /// </summary>
        public static double[,] IdentityMatrix3x3 = new double[,] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };

        /// <summary>
        /// Flattens M so that column c starts at c*rows. Reading M[c, r] assumes a square matrix,
        /// and a non-square one fails or scrambles values.
        /// </summary>
        public static double[] GetColumnMajor(double[,] M)
        {
            var m = new double[M.GetLength(0) * M.GetLength(1)];
            for (int r = 0; r < M.GetLength(0); r++)
            {
                for (int c = 0; c < M.GetLength(1); c++)
                {
                    m[r * M.GetLength(1) + c] = M[c, r];
                }
            }
            return m;
        }

        /// <summary>
        /// Applies the same 3x3 matrix to each consecutive xyz triplet; both arrays need at least
        /// 3*numTriplets entries.
        /// </summary>
        public static void MatVecTripletVector(int numTriplets, double[] transformation3x3colMajor, double[] input, double[] result)
        {
            for (int i = 0; i < numTriplets; i++)
            {
                MatVec3x3(transformation3x3colMajor, input.AsSpan(i * 3), result.AsSpan(i * 3));
            }
        }

        /// <summary>
        /// Same as MatVecTripletVector but with the transpose, which for a rotation is the inverse
        /// transform.
        /// </summary>
        public static void MatVecTripletVectorTranspose(int numTriplets, double[] transformation3x3colMajor, double[] input, double[] result)
        {
            for (int i = 0; i < numTriplets; i++)
            {
                MatVec3x3Transpose(transformation3x3colMajor, input.AsSpan(i * 3), result.AsSpan(i * 3));
            }
        }

        /// <summary> 3x3 matrix * vector operation that does not allocate memory</summary>
        /// <param name="transformation3x3colMajor">
        /// the *input* 3x3 matrix in column major form. The 9 numbers
        /// inside represent the transformation between the coordinate systems in triplets of vectors.
        /// </param>
        /// <param name="input"> vector triplet of the *input* given in a specified coordinate system </param>
        /// <param name="result"> vector triplet of transformed the *input* into a certain coordinate system specified 
        /// in input to transformation matrix</param>
        public static void MatVec3x3(double[] transformation3x3colMajor, Span<double> input, Span<double> result)
        {
            for (int i = 0; i < 3; ++i)
            {
                // Each result entry is reset before accumulating, so result must not share memory
                // with input.
                result[i] = 0;
                for (int j = 0; j < 3; ++j)
                {
                    // Column-major layout puts element (i, j) at j*3 + i.
                    result[i] += transformation3x3colMajor[j * 3 + i] * input[j];
                }
            }
        }

        /// <summary>  3x3 matrix transpose * vector operation that does not allocate memory </summary>
        /// <param name="transformation3x3colMajor">
        /// the *input* 3x3 matrix in column major form. 
        /// The 9 numbers inside represent the transformation between the coordinate systems in triplets of vectors.
        /// </param>
        /// <param name="input"> vector triplet of the *input* given in a specified coordinate system </param>
        /// <param name="result"> vector triplet of transformed the *input* into a certain coordinate system specified
        /// in input to transformation matrix</param>
        public static void MatVec3x3Transpose(double[] transformation3x3colMajor, Span<double> input, Span<double> result)
        {
            for (int i = 0; i < 3; ++i)
            {
                result[i] = 0;
                for (int j = 0; j < 3; ++j)
                {
                    // Reading element (j, i) at j*3 + i applies the transpose without building it.
                    result[i] += transformation3x3colMajor[i * 3 + j] * input[j];
                }
            }
        }

        /// <summary>
        /// Computes the cross product of two 3-element vectors into <paramref name="result"/>.
        /// No memory allocations
        /// </summary>
        public static void CrossProduct3(double[] v1, double[] v2, double[] result)
        {
            // result must be a separate array from v1 and v2, because later lines read inputs that
            // an aliased result would already have overwritten.
            result[0] = v1[1] * v2[2] - v1[2] * v2[1];
            result[1] = v1[2] * v2[0] - v1[0] * v2[2];
            result[2] = v1[0] * v2[1] - v1[1] * v2[0];
        }

        /// <summary>
        /// Computes MatVec of Matrix[NxM] and writes the vector[N] into <paramref name="result"/>
        /// </summary>
        public static void MatVecNxM(double[,] transformation, Span<double> input, Span<double> result, int N, int M)
        {
            for (int i = 0; i < N; ++i)
            {
                // result must not overlap input, or the partial sums would read values already
                // overwritten.
                result[i] = 0;
                for (int j = 0; j < M; ++j)
                {
                    result[i] += transformation[i, j] * input[j];
                }
            }
        }

        /// <summary> Performs 4x4 matrix multiplication and returns new 4x4 Matrix</summary>
        /// <param name="matrixA">The first 4x4 matrix.</param>
        /// <param name="matrixB">The second 4x4 matrix.</param>
        /// <returns>A new 4x4 matrix representing the result of the multiplication.</returns>
        public static double[,] Multiply4x4Matrices(double[,] matrixA, double[,] matrixB)
        {
            // Returns a new array, so either input may be the same array as the other.
            var result = new double[4, 4];
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    result[i, j] = 0.0;
                    for (int k = 0; k < 4; k++)
                    {
                        result[i, j] += matrixA[i, k] * matrixB[k, j];
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Constructs a 3x3 rotation matrix from the given phi, theta and psi tait-bryan angles in radians.
        /// </summary>
        /// <param name="phi"> angle around the x axis in radians</param>
        /// <param name="theta"> angle around the y axis in radians</param>
        /// <param name="psi"> angle around the z axis in radians</param>
        public static double[,] Get3x3TransformationMatrix(double phi, double theta, double psi)
        {
            var transformation = new double[3, 3];
            // Rotation is stored column by column. phi sits in the z-axis terms and psi in the
            // x-axis terms, opposite to the parameter docs, so swapping arguments changes the
            // result.
            transformation[0, 0] = Math.Cos(theta) * Math.Cos(phi);
            transformation[1, 0] = Math.Cos(theta) * Math.Sin(phi);
            transformation[2, 0] = -Math.Sin(theta);
            transformation[0, 1] = Math.Sin(psi) * Math.Sin(theta) * Math.Cos(phi) - Math.Cos(psi) * Math.Sin(phi);
            transformation[1, 1] = Math.Sin(psi) * Math.Sin(theta) * Math.Sin(phi) + Math.Cos(psi) * Math.Cos(phi);
            transformation[2, 1] = Math.Cos(theta) * Math.Sin(psi);
            transformation[0, 2] = Math.Cos(psi) * Math.Sin(theta) * Math.Cos(phi) + Math.Sin(psi) * Math.Sin(phi);
            transformation[1, 2] = Math.Cos(psi) * Math.Sin(theta) * Math.Sin(phi) - Math.Sin(psi) * Math.Cos(phi);
            transformation[2, 2] = Math.Cos(theta) * Math.Cos(psi);
            return transformation;
        }

        /// <summary>
        /// Constructs a 4x4 homogeneous (matrix in row major form) transformation matrix from the provided
        /// translation vector components (xi, yi, zi) and the given phi, theta and psi tait-bryan angles in radians.
        /// </summary>
        /// <param name="xi"> the translation component along the x axis</param>
        /// <param name="yi"> the translation component along the y axis</param>
        /// <param name="zi"> the translation component along the z axis</param>
        /// <param name="phi"> angle around the x axis in radians</param>
        /// <param name="theta"> angle around the y axis in radians</param>
        /// <param name="psi"> angle around the z axis in radians</param>
        public static double[,] Get4x4TransformationMatrix(double xi, double yi, double zi, double phi, double theta, double psi)
        {
            // Same rotation as Get3x3TransformationMatrix in the upper-left block. The bottom row
            // stays 0, 0, 0, 1 from array initialisation.
            var transformation = new double[4,4];
            transformation[0, 0] = Math.Cos(theta) * Math.Cos(phi);
            transformation[1, 0] = Math.Cos(theta) * Math.Sin(phi);
            transformation[2, 0] = -Math.Sin(theta);
            transformation[0, 1] = Math.Sin(psi) * Math.Sin(theta) * Math.Cos(phi) - Math.Cos(psi) * Math.Sin(phi);
            transformation[1, 1] = Math.Sin(psi) * Math.Sin(theta) * Math.Sin(phi) + Math.Cos(psi) * Math.Cos(phi);
            transformation[2, 1] = Math.Cos(theta) * Math.Sin(psi);
            transformation[0, 2] = Math.Cos(psi) * Math.Sin(theta) * Math.Cos(phi) + Math.Sin(psi) * Math.Sin(phi);
            transformation[1, 2] = Math.Cos(psi) * Math.Sin(theta) * Math.Sin(phi) - Math.Sin(psi) * Math.Cos(phi);
            transformation[2, 2] = Math.Cos(theta) * Math.Cos(psi);
            // Translation goes in the last column, so a point is rotated first and then shifted.
            transformation[0, 3] = xi;
            transformation[1, 3] = yi;
            transformation[2, 3] = zi;
            transformation[3, 3] = 1;
            return transformation;
        }

        /// <summary>
        /// Constructs a 4x4 matrix (in row major form) transformation matrix from the provided
        /// translation vector components (xi, yi, zi) and the given phi, theta and psi rotation angles.
        /// </summary>
        /// <param name="xi"> the translation component along the x axis</param>
        /// <param name="yi"> the translation component along the y axis</param>
        /// <param name="zi"> the translation component along the z axis</param>
        /// <param name="phi"> angle around the x axis in radians</param>
        /// <param name="theta"> angle around the y axis in radians</param>
        /// <param name="psi"> angle around the z axis in radians</param>
        public static double[,] Get4x4TransformationMatrixInverse(double xi, double yi, double zi, double phi, double theta, double psi)
        {
            var transformation = new double[4, 4];
            // For the inverse, [R t] becomes [R^T  -R^T t]; t holds the negated translation.
            var t = new double[] { -xi, -yi, -zi };
            var tRot = new double[3];
            // The upper-left block is the transpose of the one in Get4x4TransformationMatrix,
            // which inverts a pure rotation.
            transformation[0, 0] = Math.Cos(theta) * Math.Cos(phi);
            transformation[0, 1] = Math.Cos(theta) * Math.Sin(phi);
            transformation[0, 2] = -Math.Sin(theta);
            transformation[1, 0] = Math.Sin(psi) * Math.Sin(theta) * Math.Cos(phi) - Math.Cos(psi) * Math.Sin(phi);
            transformation[1, 1] = Math.Sin(psi) * Math.Sin(theta) * Math.Sin(phi) + Math.Cos(psi) * Math.Cos(phi);
            transformation[1, 2] = Math.Cos(theta) * Math.Sin(psi);
            transformation[2, 0] = Math.Cos(psi) * Math.Sin(theta) * Math.Cos(phi) + Math.Sin(psi) * Math.Sin(phi);
            transformation[2, 1] = Math.Cos(psi) * Math.Sin(theta) * Math.Sin(phi) - Math.Sin(psi) * Math.Cos(phi);
            transformation[2, 2] = Math.Cos(theta) * Math.Cos(psi);
            // Only the 3x3 rotation block is used here, so -R^T t is computed before the
            // translation column is written.
            MatVecNxM(transformation, t, tRot, 3, 3);
            transformation[0, 3] = tRot[0];
            transformation[1, 3] = tRot[1];
            transformation[2, 3] = tRot[2];
            transformation[3, 3] = 1;
            return transformation;
        }
    }
}
