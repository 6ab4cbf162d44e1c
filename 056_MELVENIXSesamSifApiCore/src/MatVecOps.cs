namespace MELVENIX.Sesam.SifApi.Core;

/// <summary>
/// Matrix and vector operations on arrays; an n x n matrix is stored row by row in n * n values.
/// </summary>
public static class MatVecOps
{
    public static double[] CrossProduct(double[] a, double[] b) =>
        [a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0]];

    /// <summary>The product a * b of two n x n matrices.</summary>
    public static double[] MatrixMultiply(int n, double[] a, double[] b)
    {
        var c = new double[n * n];
        for (int i = 0; i < n; i++)
            for (int j = 0; j < n; j++)
            {
                double sum = 0.0;
                for (int k = 0; k < n; k++)
                    sum += a[i * n + k] * b[k * n + j];
                c[i * n + j] = sum;
            }
        return c;
    }
}
