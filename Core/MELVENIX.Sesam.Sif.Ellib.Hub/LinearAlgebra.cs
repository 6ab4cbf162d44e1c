using System;

namespace MELVENIX.Sesam.Sif.Ellib.Hub
{
    /// <summary>
    /// Vector and matrix helpers of the managed beam routines. Matrices are column-major; a 3x3
    /// direction cosine matrix T turns global components into local ones (local = T * global).
    /// </summary>
    public static class LinearAlgebra
    {
        /// <summary>Vector from point 'from' to point 'to'.</summary>
        public static double[] GetPointingVector(double[] from, double[] to)
        {
            return new[] { to[0] - from[0], to[1] - from[1], to[2] - from[2] };
        }

        /// <summary>Scales the vector to unit length in place.</summary>
        public static void Normalize(double[] vector)
        {
            double length = Math.Sqrt(vector[0] * vector[0] + vector[1] * vector[1] + vector[2] * vector[2]);
            for (int i = 0; i < 3; ++i)
                vector[i] /= length;
        }

        public static double[] CrossProduct(double[] a, double[] b)
        {
            return new[] { a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0] };
        }

        /// <summary>3x3 matrix times a 3-vector.</summary>
        public static double[] MatrixVectorMultiply3(double[] matrix, double[] vector)
        {
            var result = new double[3];
            for (int i = 0; i < 3; ++i)
                for (int j = 0; j < 3; ++j)
                    result[i] += matrix[i + 3 * j] * vector[j];
            return result;
        }

        /// <summary>
        /// T^T * K * T for an n x n matrix K and T made of 3x3 blocks 'triplet' on the diagonal: turns a
        /// local matrix into global axes.
        /// </summary>
        public static double[] MatrixMultiplyPreTransPostTriplets(int n, double[] matrix, double[] triplet)
        {
            var result = new double[n * n];
            for (int bi = 0; bi < n; bi += 3)
                for (int bj = 0; bj < n; bj += 3)
                    for (int i = 0; i < 3; ++i)
                        for (int j = 0; j < 3; ++j)
                        {
                            double sum = 0.0;
                            for (int k = 0; k < 3; ++k)
                                for (int l = 0; l < 3; ++l)
                                    sum += triplet[k + 3 * i] * matrix[bi + k + n * (bj + l)] * triplet[l + 3 * j];
                            result[bi + i + n * (bj + j)] = sum;
                        }
            return result;
        }

        /// <summary>
        /// The upper half (rows 1-6, the end-1 forces) of a 12x12 matrix times a 12-vector.
        /// </summary>
        public static double[] MatrixVectorMultiply12OnlyUpperHalf(double[] matrix, double[] vector)
        {
            var result = new double[6];
            for (int i = 0; i < 6; ++i)
                for (int j = 0; j < 12; ++j)
                    result[i] += matrix[i + 12 * j] * vector[j];
            return result;
        }
    }
}
