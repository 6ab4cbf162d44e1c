/*
 * Unpacks the first nine values of a flat array into the named entries of a 3×3 matrix.
 */
namespace MELVENIX.Sesam.SifApi.Core;

public readonly struct MatrixData
{
    public MatrixData(double[] mat, int numberOfEntries = 9)
    {
        NumberOfEntries = numberOfEntries;
        // Values are read column-major: mat[1] becomes M21 and mat[3] M12; NumberOfEntries plays
        // no part in reading, so mat needs nine values.
        M11 = mat[0];
        M21 = mat[1];
        M31 = mat[2];
        M12 = mat[3];
        M22 = mat[4];
        M32 = mat[5];
        M13 = mat[6];
        M23 = mat[7];
        M33 = mat[8];
    }

    public int NumberOfEntries { get; }

    public double M11 { get; }
    public double M21 { get; }
    public double M31 { get; }

    public double M12 { get; }
    public double M22 { get; }
    public double M32 { get; }

    public double M13 { get; }
    public double M23 { get; }
    public double M33 { get; }
}
