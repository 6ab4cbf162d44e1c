namespace MELVENIX.Sesam.SifApi.Core;

/// <summary>
/// Matrix and vector operations on arrays. An n x n matrix is stored column by column: element
/// (i, j) is at j * n + i, as in TransformationMatrix.
/// </summary>
public static class MatVecOps
{
    public static double[] CrossProduct(double[] a, double[] b) =>
        [a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0]];

    /// <summary>Writes the cross product of the 3-vectors at offsets i and j of v to offset k.</summary>
    public static void CrossProduct(int i, int j, int k, double[] v)
    {
        double[] c = CrossProduct([v[i], v[i + 1], v[i + 2]], [v[j], v[j + 1], v[j + 2]]);
        Array.Copy(c, 0, v, k, 3);
    }

    public static double ScalarProduct(double[] a, double[] b)
    {
        double sum = 0.0;
        for (int i = 0; i < a.Length; i++)
            sum += a[i] * b[i];
        return sum;
    }

    /// <summary>The vector scaled to unit length; a zero vector is returned as a copy.</summary>
    public static double[] Normalize(double[] v)
    {
        double length = Math.Sqrt(ScalarProduct(v, v));
        return length == 0.0 ? (double[])v.Clone() : ScaleVector(1.0 / length, v);
    }

    public static double[] ScaleVector(double factor, IEnumerable<double> v) => v.Select(x => factor * x).ToArray();

    /// <summary>The product a * b of two n x n matrices.</summary>
    public static double[] MatrixMultiply(int n, double[] a, double[] b) => Multiply(n, a, false, b, false);

    /// <summary>t * a * transpose(t), e.g. a tensor given in the frame that t turns into another.</summary>
    public static double[] MatrixMultiplyPrePostTrans(int n, double[] t, double[] a) =>
        Multiply(n, Multiply(n, t, false, a, false), false, t, true);

    /// <summary>transpose(t) * a * t, e.g. a stiffness matrix brought to the frame of t.</summary>
    public static double[] MatrixMultiplyPreTransPost(int n, double[] t, double[] a) =>
        Multiply(n, Multiply(n, t, true, a, false), false, t, false);

    /// <summary>
    /// a * b * transpose(a) for a symmetric b given by its upper triangle row by row (n (n + 1) / 2
    /// values); the result is the full n x n matrix.
    /// </summary>
    public static double[] MatrixMultiplyPrePostSpecial_BSym(double[] a, double[] bUpper)
    {
        int n = (int)Math.Round((Math.Sqrt(8.0 * bUpper.Length + 1.0) - 1.0) / 2.0);
        var b = new double[n * n];
        for (int i = 0, k = 0; i < n; i++)
            for (int j = i; j < n; j++, k++)
                b[j * n + i] = b[i * n + j] = bUpper[k];
        return MatrixMultiplyPrePostTrans(n, a, b);
    }

    /// <summary>a times the n values of x from offset on.</summary>
    public static double[] MatrixVectorMultiply(int n, double[] a, double[] x, int offset = 0)
    {
        var result = new double[n];
        MatrixVectorMultiply(n, a, new ReadOnlySpan<double>(x, offset, n), result);
        return result;
    }

    public static void MatrixVectorMultiply(int n, double[] a, ReadOnlySpan<double> x, Span<double> result) =>
        MatrixVector(n, a, false, x, result);

    /// <summary>transpose(a) times the n values of x from offset on.</summary>
    public static double[] MatrixVectorMultiplyTransA(int n, double[] a, double[] x, int offset = 0)
    {
        var result = new double[n];
        MatrixVector(n, a, true, new ReadOnlySpan<double>(x, offset, n), result);
        return result;
    }

    private static void MatrixVector(int n, double[] a, bool transposeA, ReadOnlySpan<double> x, Span<double> result)
    {
        Span<double> sums = stackalloc double[n];
        for (int i = 0; i < n; i++)
            for (int j = 0; j < n; j++)
                sums[i] += (transposeA ? a[i * n + j] : a[j * n + i]) * x[j];
        sums.CopyTo(result);
    }

    private static double[] Multiply(int n, double[] a, bool transposeA, double[] b, bool transposeB)
    {
        var c = new double[n * n];
        for (int i = 0; i < n; i++)
            for (int j = 0; j < n; j++)
            {
                double sum = 0.0;
                for (int k = 0; k < n; k++)
                    sum += (transposeA ? a[i * n + k] : a[k * n + i]) * (transposeB ? b[k * n + j] : b[j * n + k]);
                c[j * n + i] = sum;
            }
        return c;
    }
}
