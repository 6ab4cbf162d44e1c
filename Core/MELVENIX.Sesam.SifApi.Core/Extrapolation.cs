/*
 * Builds and applies square extrapolation matrices with Math.NET dense matrices, all passed as
 * flat column-major arrays: Tex forms a transfer matrix from two n×n matrices, TexTimesStress
 * applies it to n×nCol stress data, and NodTex and TexIdentity return fixed matrices.
 */
using System;
using System.Globalization;
using MathNet.Numerics.LinearAlgebra.Double;

namespace MELVENIX.Sesam.SifApi.Core;

public static class Extrapolation
{
    public static double[] TexTimesStress(int n, int nCol, double[] Tex, double[] Stress)
    {
        // Tex must hold n*n values and Stress n*nCol, read column by column; the n×nCol product
        // comes back column-major, so row i of column j sits at index j*n+i.
        DenseMatrix matTex = DenseMatrix.OfColumnMajor(n, n, Tex); // 4x4
        DenseMatrix matStress = DenseMatrix.OfColumnMajor(n, nCol, Stress); // 4x3

        double[] result = matTex.Multiply(matStress).AsColumnMajorArray(); // 4x3

        return result;
    }

    public static double[] Tex(int n, double[] As, double[] An)
    {
        DenseMatrix matSurface = DenseMatrix.OfColumnMajor(n, n, As);
        DenseMatrix matNodes = DenseMatrix.OfColumnMajor(n, n, An);

        // Returns T = An·As⁻¹, the matrix that maps As onto An (T·As = An).
        return matNodes.Multiply(matSurface.Inverse()).AsColumnMajorArray();
    }

    public static double[] NodTex()
    {
        // Symmetric 4×4 matrix, so reading it column-major or row-major gives the same result.
        double[] nodToEx =
        [
            1.9270509831246843, -0.30901699437489477, -0.30901699437489477, -0.30901699437489477,
            -0.30901699437489477, 1.9270509831246843, -0.30901699437489477, -0.30901699437489477,
            -0.30901699437489477, -0.30901699437489477, 1.9270509831246843, -0.30901699437489477,
            -0.30901699437489477, -0.30901699437489477, -0.30901699437489477, 1.9270509831246843
        ];

        return nodToEx;
    }

    public static double[] TexIdentity(int n)
    {
        switch (n)
        {
            // Identity for ex2
            case 2:
                return [1e0, 0e0, 0e0, 1e0];
            // Identity for ex3
            case 3:
                return [1e0, 0e0, 0e0, 0e0, 1e0, 0e0, 0e0, 0e0, 1e0];
            // Identity for ex4
            case 4:
                return
                [
                    1e0, 0e0, 0e0, 0e0,
                    0e0, 1e0, 0e0, 0e0,
                    0e0, 0e0, 1e0, 0e0,
                    0e0, 0e0, 0e0, 1e0 ];
            // Only orders 2, 3 and 4 are handled; the exception's parameter name is the value of n
            // itself.
            default:
                throw new ArgumentOutOfRangeException(n.ToString(CultureInfo.InvariantCulture),
                    "Extrapolation.TexIdentity -- Order of identity matrix is not 3 or 4 -- it is n = " +
                    n.ToString(CultureInfo.InvariantCulture));
        }
    }
}
