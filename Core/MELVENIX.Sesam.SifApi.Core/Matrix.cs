/*
 * Holds an identified flat array of matrix values together with a flag telling whether they are
 * stored column-major.
 */
namespace MELVENIX.Sesam.SifApi.Core;

public readonly struct Matrix
{
    public Matrix(int id, double[] t, bool columnMajorOrder)
    {
        Id = id;
        T = t;
        ColumnMajorOrder = columnMajorOrder;
    }

    public int Id { get; }
    public bool ColumnMajorOrder { get; }
    public double[] T { get; }
}
