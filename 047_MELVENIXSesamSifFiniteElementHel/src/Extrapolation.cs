using System;
using System.Globalization;
using MathNet.Numerics.LinearAlgebra.Double;

namespace MELVENIX.Sesam.Sif.FiniteElement.Helper;

public static class Extrapolation
{
    /// <summary>
    /// Calculate extrapolated stresses at the integration points, matrix form
    /// </summary>
    /// <param name="n">Number of rows/columns in matrix</param>
    /// <param name="nCol">Number of columns in stress matrix</param>
    /// <param name="Tex">Extrapolation matrix -- as a solution of the generalized eigenvalue problem -- column carried</param>
    /// <param name="Stress">Stress matrix for each stress component -- as a solution of the generalized eigenvalue problem -- column carried</param>
    /// <returns>Extrapolated stress matrix</returns>
    public static double[] TexTimesStress(int n, int nCol, double[] Tex, double[] Stress)
    {
        // Tex must hold n*n values and Stress n*nCol, both read column by column; the result is n
        // by nCol, also column-major.
        var A = DenseMatrix.OfColumnMajor(n, n, Tex);
        var S = DenseMatrix.OfColumnMajor(n, nCol, Stress);

        DenseMatrix Sextrapolated = (DenseMatrix)A.Multiply(S);

        return Sextrapolated.AsColumnMajorArray();
    }

    /// <summary>
    /// Calculate Tex extrapolation matrix
    /// </summary>
    /// <param name="n">Number of arguments in the array As (which could be 2, 3, or 4)</param>
    /// <param name="As">Array of values of monomials of a given number and order at the integration points. Example: inplane triangle, 3-noded element order 2 the array is {x1*x1, x2*x2, x1*x2, x3*x3, x2*x3, x3*x3} or in index form {1,2,3,4,5,6}</param>
    /// <param name="An">Array of values of monomials of a given number and order at the natural nodal coordinates. Example: same as above but for the nodes</param>
    /// <returns>Tex as defined in the methodology</returns>
    public static double[] Tex(int n, double[] As, double[] An)
    {
        // This holds As itself, not its inverse; the inverse is taken below, so Tex = An * As^-1,
        // and As must be square and non-singular.
        var As_Inverse = DenseMatrix.OfColumnMajor(n, n, As);
        var An_dm = DenseMatrix.OfColumnMajor(n, n, An);
        DenseMatrix mat = (DenseMatrix)An_dm.Multiply(As_Inverse.Inverse());

        return mat.AsColumnMajorArray();
    }

    /// <summary>
    /// Calculate nodal Tex extrapolation matrix for standard "form" functions in a FEM algorithm
    /// </summary>
    /// <returns>Tex as defined in the methodology</returns>
    public static double[] NodTex()
    {
        // Each row sums to one (a + 3b = 1.9270509831 - 0.9270509831 = 1.0), so a constant stress
        // at the integration points gives the same value at every node.
        double a = 1.9270509831246843;
        double b = -0.30901699437489477;

        // The matrix is symmetric, so column-major and row-major order give the same array.
        double[] nodTex = { a, b, b, b,
                b, a, b, b,
                b, b, a, b,
                b, b, b, a
            };

        return nodTex;
    }

    /// <summary>
    /// Calculate return an identity matrix
    /// </summary>
    /// <param name="n">Order of identity matrix</param>
    /// <returns>ColumnMajor array with values</returns>
    /// <exception cref="ArgumentOutOfRangeException">Order of identity matrix can only be 2, 3 or 4 -- else, programmers error</exception>
    public static double[] TexIdentity(int n)
    {
        // The identity is symmetric, so its column-major layout needs no transposition.
        switch (n)
        {
            case 2:
                return new double[] { 1.0, 0.0, 0.0, 1.0 };
            case 3:
                return new double[] { 1.0, 0.0, 0.0,
                                      0.0, 1.0, 0.0,
                                      0.0, 0.0, 1.0 };
            case 4:
                return new double[] { 1.0, 0.0, 0.0, 0.0,
                                      0.0, 1.0, 0.0, 0.0,
                                      0.0, 0.0, 1.0, 0.0,
                                      0.0, 0.0, 0.0, 1.0 };
            default:
                // Orders other than 2, 3 and 4 throw.
                throw new ArgumentOutOfRangeException(n.ToString(CultureInfo.InvariantCulture), "Extrapolation.TexIdentity -- Order of identity matrix is not 3 or 4 -- it is n = " + n.ToString(CultureInfo.InvariantCulture));
        }
    }
}
