namespace MELVENIX.Sesam.Sif.Engineering;

using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Generic;

public static class SVDPilot
{
    /// <summary>
    /// Truncated-SVD least squares. Singular values below truncationTolerance relative to the
    /// largest are treated as zero, which gives a minimum-norm solution that is stable for
    /// ill-conditioned A. If the largest singular value is 0, the ratio is NaN and every term is
    /// dropped, giving x = 0.
    /// </summary>
    public static Vector<double> Solve(Matrix<double> A, Vector<double> b, double truncationTolerance = 1e-12)
    {
        if (A == null) throw new ArgumentNullException(nameof(A));
        if (b == null) throw new ArgumentNullException(nameof(b));
        if (A.RowCount != b.Count)
            throw new ArgumentException("Row count of A must match the length of b.");

        var svd = A.Svd(computeVectors: true);
        var s = svd.S;
        double sigma1 = s[0];

        // Create filtered singular values vector, discarding small singular values
        var filteredS = Vector<double>.Build.Dense(s.Count);
        for (int i = 0; i < s.Count; i++)
            filteredS[i] = s[i]/sigma1 >= truncationTolerance ? 1.0 / s[i] : 0.0;

        // Compute x = V * S^+ * U^T * b
        var UtB = svd.U.TransposeThisAndMultiply(b);
        // U may be full, with more rows than s has entries; only the first s.Count components of
        // U^T b are used.
        int colCount = A.ColumnCount;
        var result = Vector<double>.Build.Dense(colCount);

        for (int i = 0; i < s.Count; i++)
            result[i] = UtB[i] * filteredS[i];

        var x = svd.VT.TransposeThisAndMultiply(result);
        return x;

    }

    /// <summary>
    /// Solve the linear system A*x = b directly. The standard solution for consistent systems. 
    /// Exact solution when A is square and nonsingular, minimum-norm least-squares solution when A is rectangular or singular.
    /// </summary>
    public static Vector<double> SolveDirect(Matrix<double> A, Vector<double> b)
    {
        if (A == null) throw new ArgumentNullException(nameof(A));
        if (b == null) throw new ArgumentNullException(nameof(b));
        if (A.RowCount != b.Count)
            throw new ArgumentException("Row count of A must match the length of b.");

        var svd = A.Svd(computeVectors: true);
        var x = svd.Solve(b);
        return x;
    }

    /// <summary>
    /// Compute the 2-norm condition number of A.
    /// </summary>
    public static double ConditionNumber(Matrix<double> A)
    {
        if (A == null) throw new ArgumentNullException(nameof(A));

        var svd = A.Svd(computeVectors: false);
        var s = svd.S;

        double sigmaMax = s[0];
        double sigmaMin = s[s.Count - 1];

        // Exact zero gives infinity, while tiny nonzero values give a very large finite number.
        return sigmaMin == 0.0 ? double.PositiveInfinity : sigmaMax / sigmaMin;
    }

    /// <summary>
    /// Returns the singular values of A (sorted descending).
    /// </summary>
    public static Vector<double> SingularValues(Matrix<double> A)
    {
        if (A == null) throw new ArgumentNullException(nameof(A));

        var svd = A.Svd(computeVectors: false);
        return svd.S;
    }

    /// <summary>
    /// Estimate the numerical rank of A by counting singular values
    /// above a given tolerance.
    /// </summary>
    public static int NumericalRank(Matrix<double> A, double tolerance = 1e-12)
    {
        if (A == null) throw new ArgumentNullException(nameof(A));

        var s = SingularValues(A);
        double sigmaMax = s[0];
        if (sigmaMax == 0.0) return 0;

        int rank = 0;
        for (int i = 0; i < s.Count; i++)
        {
            if (s[i]/sigmaMax >= tolerance)
                rank++;
        }
        return rank;
    }

    /// <summary>
    /// Fit Taylor polynomial coefficients a[0..order] such that:
    /// y ≈ a[0]*x^order + a[1]*x^(order-1) + ... + a[order]*x^0
    /// using SVD-based least squares.
    /// </summary>
    /// <param name="x">Independent variable values.</param>
    /// <param name="y">Dependent variable values.</param>
    /// <param name="order">Polynomial order.</param>
    /// <param name="truncationTolerance">Relative singular value cutoff.</param>
    /// <returns>Vector of polynomial coefficients.</returns>
    public static Vector<double> FitPolynomial(List<double> x, List<double> y, int order, double truncationTolerance = 1e-12)
    {
        if (x == null)
            throw new ArgumentNullException(nameof(x));
        if (y == null)
            throw new ArgumentNullException(nameof(y));
        if (x.Count != y.Count)
            throw new ArgumentException("x and y must have the same length.");
        if (order < 0)
            throw new ArgumentException("Order must be non-negative.", nameof(order));
        if (x.Count < order + 1)
            throw new ArgumentException("Need at least (order + 1) data points.");

        int n = x.Count;
        int cols = order + 1;

        var A = Matrix<double>.Build.Dense(n, cols);
        for (int i = 0; i < n; i++)
        {
            double power = 1.0;
            // Columns are filled from the last one backwards, so column 0 holds the highest power.
            // Example with order 2 and x = 3 gives the row [9, 3, 1].
            for (int j = cols - 1; j >= 0; j--)
            {
                A[i, j] = power;
                power *= x[i];
            }
        }

        var b = Vector<double>.Build.DenseOfEnumerable(y);
        return SVDPilot.Solve(A, b, truncationTolerance);
    }

}
