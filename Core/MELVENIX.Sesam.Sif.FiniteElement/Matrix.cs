namespace MELVENIX.Sesam.Sif.FiniteElement
{
    /// <summary>
    /// A numbered material matrix: its values (T) and whether they are stored column by column.
    /// </summary>
    public class Matrix
    {
        public Matrix(int id, double[] t, bool columnMajorOrder)
        {
            Id = id;
            T = t;
            ColumnMajorOrder = columnMajorOrder;
        }

        public int Id { get; }

        public double[] T { get; }

        public bool ColumnMajorOrder { get; }
    }
}
