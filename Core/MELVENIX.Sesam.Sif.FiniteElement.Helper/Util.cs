/*
 * Writes column-major matrices and double vectors to a StreamWriter, either as brace-delimited
 * comma-separated text or as plain tables. It also provides 0- and 1-based column-major index
 * helpers and orthonormalizes the columns of an n-by-n matrix by modified Gram-Schmidt. All matrix
 * access goes through Idx, so entry (row i, column j) sits at i + j * n.
 */
using System.Globalization;
using System.IO;

namespace MELVENIX.Sesam.Sif.FiniteElement.Helper;

public class Util
{
    /// <summary>
    /// Print matrix to stream in tabular format. This function is used to print out LU-decomposition and matrix product
    /// as MATLAB output.
    /// </summary>
    /// <param name="anSW"></param>
    /// <param name="N"></param>
    /// <param name="A"></param>
    public static void PrintMatrix(StreamWriter anSW, int N, double[] A)
    {
        anSW.WriteLine("{");
        for (var j = 0; j < N; j++)
        {
            for (var i = 0; i < N; i++)
            {
                // Reads row j, column i, so each printed line is one matrix row. The comma is left
                // off only after the very last entry.
                var val = A[Idx(j, i, N)];

                anSW.Write(string.Format(CultureInfo.InvariantCulture, "{0:0.0000000000000000E+00}", val).PadLeft(24));

                if (j != N - 1 || i != N - 1)
                {
                    anSW.Write(",");
                }
            }
            anSW.WriteLine("");
        }
        anSW.WriteLine("};");
    }

    public static void PrintMatrix(StreamWriter anSW, int M, int N, double[] A)
    {
        anSW.WriteLine("{");
        for (var j = 0; j < M; j++)
        {
            for (var i = 0; i < N; i++)
            {
                // M is the leading dimension, so A needs at least M * N entries.
                var val = A[Idx(j, i, M)];
                anSW.Write(string.Format(CultureInfo.InvariantCulture, "{0:0.0000000000000000E+00}", val).PadLeft(24));
                if (j != M - 1 || i != N - 1)
                {
                    anSW.Write(",");
                }
            }
            anSW.WriteLine("");
        }
        anSW.WriteLine("};");
    }

    /// <summary>
    /// Writes vec inside braces, each number 16 wide in invariant culture. With prec set, each
    /// number gets a d suffix. A rowLength above 0 breaks the line after that many entries. indent
    /// is written only before the first entry.
    /// </summary>
    public static void PrintDoubleVector(StreamWriter anSW, double[] vec, int rowLength = 0, string indent = "", bool prec = false)
    {
        anSW.WriteLine("{");
        var i = 0;
        var j = 1;
        foreach (var θ in vec)
        {
            if (i == 0)
                anSW.Write(indent);
            anSW.Write(string.Format(CultureInfo.InvariantCulture, "{0:0.00000000E+00}", θ).PadLeft(16));
            if (prec)
            {
                if (i < vec.Length - 1)
                    anSW.Write("d,");
                else if (i < vec.Length)
                    anSW.Write("d");
                i++;
                if (rowLength > 0 && j == rowLength)
                {
                    anSW.WriteLine("");
                    j = 0;
                }
            }
            else
            {
                if (i++ < vec.Length - 1)
                    anSW.Write(",");
                if (rowLength > 0 && j == rowLength)
                {
                    anSW.WriteLine("");
                    j = 0;
                }
            }
            j++;
        }
        // j is 1 right after a line break, so this closes only a partly filled last line. Example:
        // 5 entries with rowLength 2 end with j = 2, which adds the break.
        if (j != 1) anSW.WriteLine("");
        anSW.WriteLine(indent + "};");
    }

    /// <summary>
    /// Print matrix to stream in tabular format. This function is used to print out LU-decomposition and matrix product
    /// as MATLAB output.
    /// </summary>
    /// <param name="anSW"></param>
    /// <param name="N"></param>
    /// <param name="A"></param>
    public static void PrintDoubleMatrix(StreamWriter anSW, int N, double[] A)
    {
        for (var j = 0; j < N; j++)
        {
            for (var i = 0; i < N; i++)
            {
                var val = A[Idx(j, i, N)];

                anSW.Write(string.Format(CultureInfo.InvariantCulture, "{0:0.0000000000000000E+00}", val).PadLeft(24));
            }
            anSW.WriteLine("");
        }
        anSW.WriteLine("");
        anSW.WriteLine("");
    }

    /// <summary>
    /// The swapped index order prints each column of A as one line.
    /// </summary>
    public static void PrintDoubleMatrixTransposed(StreamWriter anSW, int N, double[] A)
    {
        for (var j = 0; j < N; j++)
        {
            for (var i = 0; i < N; i++)
            {
                var val = A[Idx(i, j, N)];

                anSW.Write(string.Format(CultureInfo.InvariantCulture, "{0:0.0000000000000000E+00}", val).PadLeft(24));
            }
            anSW.WriteLine("");
        }
        anSW.WriteLine("");
        anSW.WriteLine("");
    }

    /// <summary>
    /// This is a 1-based variant of Idx. idx1(1, 1) is 0, and with the default n = 3, idx1(2, 3) is
    /// 1 + 6 = 7.
    /// </summary>
    public static int idx1(int i, int j, int n = 3)
    {
        return (i - 1) + (j - 1) * n;
    }

    /// <summary>
    /// Column-major matrix index computation. I and J are 0-based, which means that the first element of
    /// the matrix has index 0.
    /// </summary>
    /// <param name="i">Row index.</param>
    /// <param name="j">Column index.</param>
    /// <param name="n">Number of rows in the matrix.</param>
    /// <returns>Returns the index corresponding to the given i- and j-indices.</returns>
    public static int Idx(int i, int j, int n)
    {
        return i + j * n;
    }

    public static double[] Orthogonalize(double[] a, int n = 3)
    {
        // The input is copied into v, so a itself is left unchanged.
        var r = new double[n * n];
        var q = new double[n * n];
        var v = new double[n * n];

        for (var j = 0; j < n; j++)
        {
            for (var i = 0; i < n; i++)
            {
                v[Idx(i, j, n)] = a[Idx(i, j, n)];
            }
        }

        // Example: columns (1,0,0), (1,1,0), (0,0,1) give r[0,1] = 1, and v's second column
        // becomes (0,1,0).
        MgsLoop(n, v, q, r);

        return Normalize(n, v);
    }

    private static void MgsLoop(int n, double[] v, double[] q, double[] r)
    {
        // Column i of v is final when step i starts, because only later columns k > i are updated.
        // It is scaled into q, then its projection r[i,k] is removed from each later column. A
        // zero or dependent column gives length 0, and the division then yields NaN or infinity.
        for (var i = 0; i < n; i++)
        {
            var column = GetColumn(i, v, n);
            r[Idx(i, i, n)] = Length(column);
            for (var j = 0; j < n; j++)
            {
                q[Idx(j, i, n)] = v[Idx(j, i, n)] / r[Idx(i, i, n)];
            }

            for (var k = i + 1; k < n; k++)
            {
                var qColumn = GetColumn(i, q, n);
                var vColumn = GetColumn(k, v, n);
                r[Idx(i, k, n)] = Dot(qColumn, vColumn);
                for (var j = 0; j < n; j++)
                {
                    v[Idx(j, k, n)] -= r[Idx(i, k, n)] * q[Idx(j, i, n)];
                }
            }
        }
    }

    /// <summary>
    /// Column i of an n by n matrix.
    /// </summary>
    /// <param name="i"></param>
    /// <param name="v"></param>
    /// <param name="n"></param>
    /// <returns></returns>
    private static double[] GetColumn(int i, double[] v, int n)
    {
        var column = new double[n];
        for (var j = 0; j < n; j++)
        {
            column[j] = v[Idx(j, i, n)];
        }
        return column;
    }

    public static double[] Normalize(int n, double[] v)
    {
        // Each column is divided by its Euclidean length. A zero column produces NaN entries.
        var normalized = new double[n * n];
        for (var i = 0; i < n; i++)
        {
            var col = GetColumn(i, v, n);
            var length = Length(col);
            for (var j = 0; j < n; j++)
            {
                normalized[Idx(j, i, n)] = v[Idx(j, i, n)] / length;
            }
        }

        return normalized;
    }

    private static double Length(double[] v)
    {
        return Math.Sqrt(v.Sum(t => t * t));
    }

    private static double Dot(double[] q, double[] v)
    {
        double content = 0;
        for (var i = 0; i < v.Length; i++)
        {
            content += q[i] * v[i];
        }
        return content;
    }
}
